using System.Collections.Generic;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// Lists the editable properties of an object.
    /// </summary>
    public interface IPropertyProvider
    {
        IList<IBasicPropertyInfo> GetPropertyInfoFor(object instance);
    }
}
