namespace QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem
{
    /// <summary>
    /// A name/value pair of a file-name rule or of one of its parts ("title", "color").
    /// </summary>
    public class PatternProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
