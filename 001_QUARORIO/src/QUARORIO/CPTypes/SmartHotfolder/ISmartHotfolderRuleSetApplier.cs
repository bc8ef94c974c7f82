namespace QUARORIO.CPTypes.SmartHotfolder
{
    /// <summary>
    /// Picks, for an image in a hot folder, the standard or profile that a smart rule set names.
    /// </summary>
    public interface ISmartHotfolderRuleSetApplier
    {
        void ApplyRules(SmartHotfolderRuleEntity ruleset, string hfPath, string pathToImage, out string firstMatch,
            out SmartHotfolderRuleDetailsEntity usedDetail, out string imageRuleValueWithoutWildchards,
            out string proofRuleValueWithoutWildchards);
    }
}
