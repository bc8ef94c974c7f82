using System;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// The groups a setting is listed under in the property editor, ordered by Priority.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class QUARORIOEnumGroupAttribute : Attribute
    {
        private readonly string[] _groups;

        public QUARORIOEnumGroupAttribute(params string[] groups)
        {
            _groups = groups;
        }

        public int Priority { get; set; }

        public string GetAllGroups()
        {
            return string.Join(", ", _groups);
        }
    }
}
