/*
 * Routes messages and exceptions to Log.Write under "General", with messages at Info and
 * exceptions at Error, so Log.Threshold can drop either.
 */
using System;

namespace BasicTools.Logging
{
    /// <summary>
    /// Writes messages and exceptions to the program's log file.
    /// </summary>
    public static class Logging
    {
        public static void LogMessage(string message)
        {
            BasicTools.Logging.Log.Write("General", TraceLevels.Info, message);
        }

        public static void LogException(Exception ex)
        {
            BasicTools.Logging.Log.Write("General", TraceLevels.Error, ex.ToString());
        }

        public static void Log(Exception ex)
        {
            LogException(ex);
        }

        /// <summary>
        /// The category is the thread's enum name, e.g. "DISPATCHER", and the line reads "context:
        /// " followed by the exception text.
        /// </summary>
        public static void Log(Exception ex, ColorProofProductThread thread, string context)
        {
            BasicTools.Logging.Log.Write(thread.ToString(), TraceLevels.Error, context + ": " + ex);
        }
    }
}
