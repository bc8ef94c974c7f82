using System;
using System.Xml.Linq;
using QUARORIO.CPTypes.Interfaces.ConversionRules;

namespace QUARORIO.CPTypes.ConversionRules
{
    /// <summary>
    /// A conversion rule for an entity, read from its &lt;EntityConversionRule&gt; element of the database.
    /// </summary>
    public class EntityConversion : IEntityConversion
    {
        public Guid Id { get; private set; }

        public Guid SourceId { get; private set; }

        /// <summary>
        /// Takes the rule's ID and SourceID elements; false when either is missing or no GUID.
        /// </summary>
        public bool SetXml(string outerXml)
        {
            try
            {
                XElement rule = XElement.Parse(outerXml);
                Id = new Guid((string)rule.Element("ID"));
                SourceId = new Guid((string)rule.Element("SourceID"));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
