namespace QUARORIO.CPTypes.SmartHotfolder
{
    /// <summary>
    /// What a smart rule set chooses for an image.
    /// </summary>
    public enum SmartHotfolderRuleSearchType
    {
        Standards,
        Profiles
    }

    /// <summary>
    /// How the image name must match the image rule value; QUARORIOPrestart matches images in
    /// that sub-folder of the hot folder.
    /// </summary>
    public enum SmartHotfolderRuleSearchMatchImage
    {
        mustBeginWith,
        mustEndWith,
        QUARORIOPrestart
    }

    /// <summary>
    /// How the standard or profile name must match the proof rule value.
    /// </summary>
    public enum SmartHotfolderRuleSearchMatchProof
    {
        beginsWith,
        endsWith,
        contains,
        mustBe
    }
}
