using System;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// The ID of a printer model class (its printer type ID). A class without a label of its own
    /// shares the ID of the class it derives from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class QUARORIOIdAttribute : Attribute
    {
        public QUARORIOIdAttribute(string id)
        {
            Id = new Guid(id);
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// The ID of the class or of the nearest base class that has one, else Guid.Empty.
        /// </summary>
        public static Guid GetIdForType(Type type)
        {
            QUARORIOIdAttribute id = (QUARORIOIdAttribute)GetCustomAttribute(type, typeof(QUARORIOIdAttribute), true);
            return id == null ? Guid.Empty : id.Id;
        }
    }
}
