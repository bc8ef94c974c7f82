namespace QUARORIO.CPTypes.SmartHotfolder
{
    /// <summary>
    /// One rule of a smart hot-folder rule set: how the image name must match its value and how
    /// the standard or profile name must match the proof value. The lowest priority is tried
    /// first.
    /// </summary>
    public class SmartHotfolderRuleDetailsEntity
    {
        public int Priority { get; set; }

        public SmartHotfolderRuleSearchMatchImage ImageRuleType { get; set; }

        public string ImageRuleValue { get; set; }

        public SmartHotfolderRuleSearchMatchProof ProofRuleType { get; set; }

        public string ProofRuleValue { get; set; }
    }
}
