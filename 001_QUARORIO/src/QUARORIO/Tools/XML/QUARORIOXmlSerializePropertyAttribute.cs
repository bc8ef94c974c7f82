using System;

namespace QUARORIO.Tools.XML
{
    /// <summary>
    /// Where a setting is stored in its object's XML: the path of its parent node ('|' between
    /// the names) and its node's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class QUARORIOXmlSerializePropertyAttribute : Attribute
    {
        public QUARORIOXmlSerializePropertyAttribute(string nodePath, string nodeName)
        {
            NodePath = nodePath;
            NodeName = nodeName;
        }

        public string NodePath { get; private set; }

        public string NodeName { get; private set; }
    }
}
