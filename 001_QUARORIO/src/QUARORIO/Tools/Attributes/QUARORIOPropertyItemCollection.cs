using System;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// The texts of settings as the property editor lists them.
    /// </summary>
    public static class QUARORIOPropertyItemCollection
    {
        /// <summary>
        /// The localised label of an enum value: the resource EnumName_ValueName, else the value's
        /// name.
        /// </summary>
        public static string GetLabelForEnum(Type enumType, string valueName)
        {
            string label = Resources.ResourceManager.GetString(enumType.Name + "_" + valueName, Resources.Culture);
            return string.IsNullOrEmpty(label) ? valueName : label;
        }
    }
}
