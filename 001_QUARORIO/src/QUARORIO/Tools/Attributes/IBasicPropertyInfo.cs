using System;
using System.Collections.Generic;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// One editable property: its name and attributes, and its value on an object.
    /// </summary>
    public interface IBasicPropertyInfo
    {
        string Name { get; }

        IEnumerable<Attribute> AllAttributes { get; }

        object GetValue(object instance);

        void SetValue(object instance, object value);
    }
}
