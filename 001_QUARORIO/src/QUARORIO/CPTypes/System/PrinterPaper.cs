using System;
using QUARORIO.BasicTools;
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.XML;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// One printer's settings for one paper type: the printer type's settings for the paper type
    /// and the printer's own advanced settings, read from their XML when first asked for.
    /// </summary>
    public class PrinterPaper : ICloneable
    {
        private IAdvancedPaper _advancedSettings;
        private string _advancedXml;

        public PrinterPaper(Guid id, Guid printerID, PrinterTypePaper printerTypePaper, string advancedXml)
        {
            ID = id;
            PrinterID = printerID;
            PrinterTypePaper = printerTypePaper;
            _advancedXml = advancedXml;
        }

        /// <summary>
        /// New settings of the printer for the paper type, a copy of the printer type's. Their ID
        /// is made from the printer and the printer type's settings.
        /// </summary>
        public static PrinterPaper CreatePrinterPaper(PrinterTypePaper printerTypePaper, Guid printer)
        {
            PrinterPaper paper = new PrinterPaper(GuidTools.CreateGuid(printer, printerTypePaper.ID), printer, printerTypePaper, null);
            IAdvancedPaper typeSettings = printerTypePaper.AdvancedSettings;
            if (typeSettings != null)
                paper._advancedSettings = (IAdvancedPaper)typeSettings.Clone();
            return paper;
        }

        public Guid ID { get; private set; }

        public Guid PrinterID { get; private set; }

        public PrinterTypePaper PrinterTypePaper { get; private set; }

        public Guid PaperTypeID
        {
            get { return PrinterTypePaper.PaperType; }
        }

        public Guid PrinterTypeID
        {
            get { return PrinterTypePaper.PrinterType; }
        }

        public Guid PrinterTypePaperID
        {
            get { return PrinterTypePaper.ID; }
        }

        /// <summary>
        /// The pool that knows the printer models; the printer type's settings get it too.
        /// </summary>
        public IPrinterTypePool PrinterTypePool
        {
            get { return PrinterTypePaper.PrinterTypePool; }
            set { PrinterTypePaper.PrinterTypePool = value; }
        }

        public IAdvancedPaper AdvancedSettings
        {
            get
            {
                if (_advancedSettings == null && PrinterTypePool != null)
                    _advancedSettings = PrinterTypePaper.ReadAdvancedSettings(PrinterTypePool, PrinterTypeID, PaperTypeID, _advancedXml);
                return _advancedSettings;
            }
        }

        public string AdvancedXml
        {
            get
            {
                IAdvancedPaper settings = AdvancedSettings;
                return settings != null ? QUARORIOXmlSerializableAttribute.GetXML(settings) : _advancedXml;
            }
        }

        public object Clone()
        {
            PrinterPaper clone = (PrinterPaper)MemberwiseClone();
            clone.PrinterTypePaper = (PrinterTypePaper)PrinterTypePaper.Clone();
            if (_advancedSettings != null)
                clone._advancedSettings = (IAdvancedPaper)_advancedSettings.Clone();
            return clone;
        }
    }
}
