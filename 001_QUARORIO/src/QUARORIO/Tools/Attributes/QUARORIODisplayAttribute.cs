/*
 * Holds the texts a property editor shows for a setting and resolves each one when it is read.
 * When ResourceType and a search value are set, the text is looked up in that type's static
 * ResourceManager, with the constructor's text as the fallback. The lookup is repeated on every
 * read of DisplayName, Category or Description, with no caching.
 */
using System;
using System.Reflection;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// How a setting shows in the property editor: its name, category and description, each
    /// read from ResourceType under its search value when that has the key, else as given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class QUARORIODisplayAttribute : Attribute
    {
        /// <summary>
        /// The constructor's texts, returned unchanged when localization gives nothing.
        /// </summary>
        private readonly string _displayName;
        private readonly string _category;
        private readonly string _description;

        public QUARORIODisplayAttribute(string displayName, string category, string description)
        {
            _displayName = displayName;
            _category = category;
            _description = description;
        }

        public Type ResourceType { get; set; }

        public string DisplayNameSearchValue { get; set; }

        public string CategoryNameSearchValue { get; set; }

        public string DisplayDescriptionSearchValue { get; set; }

        public int Priority { get; set; }

        public bool ContainsDefaultValue { get; set; }

        public bool MaskPassword { get; set; }

        public string MinimumValueMethod { get; set; }

        public string MaximumValueMethod { get; set; }

        public string DisplayName
        {
            get { return Localize(DisplayNameSearchValue, _displayName); }
        }

        public string Category
        {
            get { return Localize(CategoryNameSearchValue, _category); }
        }

        public string Description
        {
            get { return Localize(DisplayDescriptionSearchValue, _description); }
        }

        private string Localize(string key, string text)
        {
            if (ResourceType == null || string.IsNullOrEmpty(key))
                return text;

            // Found by reflection as a public or non-public static ResourceManager property, as
            // generated resource classes have; a type without one falls back to the given text.
            PropertyInfo managerProperty = ResourceType.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            System.Resources.ResourceManager manager = managerProperty == null ? null : managerProperty.GetValue(null, null) as System.Resources.ResourceManager;
            string localized = manager == null ? null : manager.GetString(key);
            // GetString gives null for an unknown key, and an empty resource string counts as
            // absent, so in both cases the constructor's text is returned.
            return string.IsNullOrEmpty(localized) ? text : localized;
        }
    }
}
