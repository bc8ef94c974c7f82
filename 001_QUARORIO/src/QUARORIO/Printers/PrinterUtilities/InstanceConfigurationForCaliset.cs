using System.Collections.Generic;
using QUARORIO.Tools.XML;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// The hardware of a printer as calibration sets are bound to it (a binding's Hardware XML):
    /// the inks installed.
    /// </summary>
    public class InstanceConfigurationForCaliset
    {
        public List<string> Inks { get; set; }

        public string GetXML()
        {
            return QUARORIOXmlSerializableAttribute.GetXML(this);
        }
    }
}
