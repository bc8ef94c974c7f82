using System;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// The name of a printer model class, as the catalogue shows it. It is not inherited: a class
    /// without a label of its own is no model of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class QUARORIOLabelAttribute : Attribute
    {
        public QUARORIOLabelAttribute(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }

        /// <summary>
        /// The class's own label, else null.
        /// </summary>
        public static string GetLabelForType(Type type)
        {
            QUARORIOLabelAttribute label = (QUARORIOLabelAttribute)GetCustomAttribute(type, typeof(QUARORIOLabelAttribute), false);
            return label == null ? null : label.Label;
        }
    }
}
