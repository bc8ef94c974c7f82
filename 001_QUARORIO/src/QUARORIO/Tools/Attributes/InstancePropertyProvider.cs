using System;
using System.Collections.Generic;
using System.Reflection;

namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// Lists the public read-write properties of the instance type of an IPropertyInstanceProvider
    /// (or of a plain object's own type) and reads and writes their values on the instance the
    /// provider gives. Where values must be copied from base levels (by type name, e.g. the
    /// printer-type settings under a printer's settings), they are read from the last instance of
    /// the first such level and cannot be set.
    /// </summary>
    public class InstancePropertyProvider : IPropertyProvider
    {
        private readonly List<Type> _mustCopyFromBaseTypes;

        public InstancePropertyProvider(IPropertyProvider defaultProvider, List<Type> mustCopyFromBaseTypes, List<Type> allowCopyFromBaseTypes)
        {
            _mustCopyFromBaseTypes = mustCopyFromBaseTypes;
        }

        public IList<IBasicPropertyInfo> GetPropertyInfoFor(object instance)
        {
            IPropertyInstanceProvider provider = instance as IPropertyInstanceProvider;
            Type type = provider != null ? provider.InstanceType : (instance == null ? null : instance.GetType());
            List<IBasicPropertyInfo> result = new List<IBasicPropertyInfo>();
            if (type == null)
                return result;

            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    result.Add(new InstancePropertyInfo(this, property));
            }
            return result;
        }

        private bool IsReadOnly
        {
            get { return _mustCopyFromBaseTypes != null && _mustCopyFromBaseTypes.Count > 0; }
        }

        /// <summary>
        /// The object that holds the values of the given one.
        /// </summary>
        private object GetValueHolder(object instance)
        {
            IPropertyInstanceProvider provider = instance as IPropertyInstanceProvider;
            if (provider == null)
                return instance;
            if (!IsReadOnly)
                return provider.GetDefaultPropertyInstance();

            List<object> baseInstances = provider.GetPropertyInstances(_mustCopyFromBaseTypes[0].Name);
            return baseInstances.Count == 0 ? null : baseInstances[baseInstances.Count - 1];
        }

        /// <summary>
        /// A property of the instance type.
        /// </summary>
        private class InstancePropertyInfo : IBasicPropertyInfo
        {
            private readonly InstancePropertyProvider _provider;
            private readonly PropertyInfo _property;

            public InstancePropertyInfo(InstancePropertyProvider provider, PropertyInfo property)
            {
                _provider = provider;
                _property = property;
            }

            public string Name
            {
                get { return _property.Name; }
            }

            public IEnumerable<Attribute> AllAttributes
            {
                get { return Attribute.GetCustomAttributes(_property, true); }
            }

            public object GetValue(object instance)
            {
                object holder = _provider.GetValueHolder(instance);
                return holder == null ? null : _property.GetValue(holder, null);
            }

            public void SetValue(object instance, object value)
            {
                if (instance is IPropertyInstanceProvider && _provider.IsReadOnly)
                    return;

                object holder = _provider.GetValueHolder(instance);
                if (holder != null)
                    _property.SetValue(holder, value, null);
            }
        }
    }
}
