using System;
using System.Linq;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// Names a class that goes with a printer model, such as its advanced paper settings; a
    /// model inherits the variants of its base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class FactoryProductVariantAttribute : Attribute
    {
        public FactoryProductVariantAttribute(Type variantType)
        {
            VariantType = variantType;
        }

        public Type VariantType { get; private set; }

        /// <summary>
        /// The model's variant that is a T, the one nearest the model first; null when it has none.
        /// </summary>
        public static Type GetProductVariantTypeFor<T>(Type printerClass)
        {
            for (Type t = printerClass; t != null; t = t.BaseType)
            {
                FactoryProductVariantAttribute variant = t.GetCustomAttributes(typeof(FactoryProductVariantAttribute), false)
                    .Cast<FactoryProductVariantAttribute>().FirstOrDefault(a => typeof(T).IsAssignableFrom(a.VariantType));
                if (variant != null)
                    return variant.VariantType;
            }
            return null;
        }
    }
}
