namespace BasicTools.Logging
{
    /// <summary>
    /// The program thread a logged exception came from.
    /// </summary>
    public enum ColorProofProductThread
    {
        Main,
        Instance,
        DISPATCHER,
    }
}
