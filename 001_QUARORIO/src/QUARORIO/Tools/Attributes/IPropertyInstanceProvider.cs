using System;
using System.Collections.Generic;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// An object whose properties are those of other objects, the instances that hold the values:
    /// the default one, and those of each level of settings by the level's name.
    /// </summary>
    public interface IPropertyInstanceProvider
    {
        Type InstanceType { get; }

        object GetDefaultPropertyInstance();

        List<object> GetPropertyInstances(string name);
    }
}
