namespace BasicTools.Logging
{
    /// <summary>
    /// Trace severities, most severe first. Several names stand for one level: a line is written
    /// when its level is at or below the threshold of its category.
    /// </summary>
    public enum TraceLevels
    {
        None = 0,
        Critical = 1,
        Fatal = 1,
        Error = 2,
        Errors = 2,
        ErrorsOnly = 2,
        TraceError = 2,
        TraceErrors = 2,
        Warning = 3,
        Important = 4,
        Minimal = 5,
        Info = 6,
        Information = 6,
        TraceInformation = 6,
        Status = 6,
        General = 6,
        General1 = 6,
        Usage = 6,
        Detailed = 7,
        TraceDetail = 7,
        Debug = 8,
        Verbose = 9,
        Spam = 9,
    }
}
