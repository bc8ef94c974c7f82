namespace BasicTools.Logging
{
    /// <summary>
    /// Tracing for code that has no TraceBase of its own: the category is given with each line.
    /// </summary>
    public static class GenericTrace
    {
        public static void StaticTrace(string category, TraceLevels level, string message)
        {
            Log.Write(category, level, message);
        }
    }
}
