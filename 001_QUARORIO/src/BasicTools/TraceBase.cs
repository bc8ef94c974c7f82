using System;
using BasicTools.Logging;

namespace BasicTools
{
    /// <summary>
    /// Base of classes that trace to the log file under the category of their [Log] attribute,
    /// or under their type name when they have none.
    /// </summary>
    public class TraceBase<T>
    {
        private static readonly string _category = GetCategory();

        private static string GetCategory()
        {
            LogAttribute log = (LogAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(LogAttribute));
            return log != null ? log.Category : typeof(T).Name;
        }

        protected void Trace(TraceLevels level, string message)
        {
            Log.Write(_category, level, message);
        }

        protected void Trace(Exception ex, string message = null)
        {
            Log.Write(_category, TraceLevels.Error, (message == null ? string.Empty : message + ": ") + ex);
        }

        protected void TraceIf(bool condition, TraceLevels level, string message)
        {
            if (condition)
                Trace(level, message);
        }

        /// <summary>
        /// Traces the result's message as an error when the condition holds.
        /// </summary>
        protected void TraceIf(bool condition, QUARORIO.Interfaces.QuarorioResult.IQuarorioResult result)
        {
            if (condition)
                Trace(TraceLevels.Error, result.UserMessage);
        }

        /// <summary>
        /// The threshold of the log file, as a framework trace level.
        /// </summary>
        protected System.Diagnostics.TraceLevel GetTraceLevel()
        {
            if (Log.Threshold == TraceLevels.None)
                return System.Diagnostics.TraceLevel.Off;
            if (Log.Threshold <= TraceLevels.Error)
                return System.Diagnostics.TraceLevel.Error;
            if (Log.Threshold == TraceLevels.Warning)
                return System.Diagnostics.TraceLevel.Warning;
            if (Log.Threshold <= TraceLevels.Info)
                return System.Diagnostics.TraceLevel.Info;
            return System.Diagnostics.TraceLevel.Verbose;
        }
    }
}
