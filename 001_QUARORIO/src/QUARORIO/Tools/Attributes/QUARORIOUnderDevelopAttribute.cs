using System;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// Marks a printer model class that is still under development: it is offered only where its
    /// licence is found.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class QUARORIOUnderDevelopAttribute : Attribute
    {
        public static bool GetPrinterUnderDevelop(Type type)
        {
            return IsDefined(type, typeof(QUARORIOUnderDevelopAttribute), false);
        }
    }
}
