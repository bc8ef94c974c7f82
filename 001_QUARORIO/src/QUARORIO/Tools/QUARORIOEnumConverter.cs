using System;

namespace QUARORIO.Tools
{
    /// <summary>
    /// Reads enum values back from the names they were stored under.
    /// </summary>
    public static class QUARORIOEnumConverter
    {
        /// <summary>
        /// The value of the enum type named by the text (case ignored), or null when it names
        /// none.
        /// </summary>
        public static object GetEnumValue(Type enumType, string text)
        {
            foreach (string name in Enum.GetNames(enumType))
            {
                if (string.Equals(name, text, StringComparison.OrdinalIgnoreCase))
                {
                    return Enum.Parse(enumType, name);
                }
            }
            return null;
        }
    }
}
