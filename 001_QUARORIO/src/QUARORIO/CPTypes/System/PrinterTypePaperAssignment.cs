using System;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The database row that assigns a paper type to a printer type, with the printer model's
    /// advanced settings for that paper as XML.
    /// </summary>
    public class PrinterTypePaperAssignment
    {
        public PrinterTypePaperAssignment(Guid id, Guid printerType, Guid paperType, string advancedXml)
        {
            ID = id;
            PrinterType = printerType;
            PaperType = paperType;
            AdvancedXml = advancedXml;
        }

        public Guid ID { get; private set; }

        public Guid PrinterType { get; private set; }

        public Guid PaperType { get; private set; }

        public string AdvancedXml { get; private set; }
    }
}
