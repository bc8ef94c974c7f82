namespace CPTools.Controller.Consistency
{
    /// <summary>
    /// The short messages of the consistency check, as its list shows them.
    /// </summary>
    public static class CheckConsistencyMessagesTools
    {
        /// <summary>
        /// The short message of a check: its format filled with the arguments.
        /// </summary>
        public static string GetShortMessage(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
