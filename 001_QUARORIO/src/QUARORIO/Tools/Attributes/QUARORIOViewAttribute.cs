using System;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// Names the control that shows a setting in the property editor, with its parameters and
    /// the resource keys of its text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class QUARORIOViewAttribute : Attribute
    {
        public QUARORIOViewAttribute(string controlName, bool hideLabel, int width, string parameters, Type resourceType, string textSearchValue, string descriptionSearchValue)
        {
            ControlName = controlName;
            HideLabel = hideLabel;
            Width = width;
            Parameters = parameters;
            ResourceType = resourceType;
            TextSearchValue = textSearchValue;
            DescriptionSearchValue = descriptionSearchValue;
        }

        public string ControlName { get; private set; }

        public bool HideLabel { get; private set; }

        public int Width { get; private set; }

        public string Parameters { get; private set; }

        public Type ResourceType { get; private set; }

        public string TextSearchValue { get; private set; }

        public string DescriptionSearchValue { get; private set; }
    }
}
