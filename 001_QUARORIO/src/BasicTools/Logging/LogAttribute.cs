using System;

namespace BasicTools.Logging
{
    /// <summary>
    /// Names the log category of a class, e.g. [Log("Paper")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class LogAttribute : Attribute
    {
        public LogAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }
}
