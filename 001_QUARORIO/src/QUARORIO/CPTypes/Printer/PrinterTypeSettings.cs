using System;
using System.Xml.Serialization;

namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// The database row of a printer type (an OutputType): its ID, name and activation state.
    /// </summary>
    [XmlRoot("OutputType")]
    public class PrinterTypeSettings : IEntity
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public ActivationStatus ActivationStatus { get; set; }
    }
}
