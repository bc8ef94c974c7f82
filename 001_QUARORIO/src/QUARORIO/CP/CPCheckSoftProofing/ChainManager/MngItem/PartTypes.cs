namespace QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem
{
    /// <summary>
    /// Kind of a rule part: one of the CMYK channels, a spot colour (bitonal) or a custom rule.
    /// </summary>
    public enum PartTypes
    {
        ALLCHANNELS,
        CUSTOM,
        BITONAL
    }

    /// <summary>
    /// Channel assignment of a rule part.
    /// </summary>
    public enum PartChannels
    {
        DEFAULT
    }
}
