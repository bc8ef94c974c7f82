using System;
using System.IO;
using System.Xml.Serialization;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.XML;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// A paper type assigned to a printer type, with the model's advanced settings for it. The
    /// settings are read from their XML when first asked for; without XML (or once set to null)
    /// they are the model's defaults for the paper type.
    /// </summary>
    public class PrinterTypePaper : ICloneable
    {
        private IAdvancedPaper _advancedSettings;
        private string _advancedXml;

        private PrinterTypePaper(Guid id, Guid printerType, Guid paperType, string advancedXml, IPrinterTypePool printerTypePool)
        {
            ID = id;
            PrinterType = printerType;
            PaperType = paperType;
            _advancedXml = advancedXml;
            PrinterTypePool = printerTypePool;
        }

        /// <summary>
        /// The printer type's settings for the paper type as the database holds them.
        /// </summary>
        public static PrinterTypePaper Create(IPrinterTypePool printerTypePool, PrinterTypePaperAssignment assignment)
        {
            return new PrinterTypePaper(assignment.ID, assignment.PrinterType, assignment.PaperType, assignment.AdvancedXml, printerTypePool);
        }

        /// <summary>
        /// New settings of the printer type for the paper type: the model's defaults.
        /// </summary>
        public static PrinterTypePaper Load(Guid printerType, Guid paperType, IPrinterTypePool printerTypePool)
        {
            return new PrinterTypePaper(Guid.NewGuid(), printerType, paperType, null, printerTypePool);
        }

        public Guid ID { get; private set; }

        public Guid PrinterType { get; private set; }

        public Guid PaperType { get; private set; }

        /// <summary>
        /// The pool that knows the printer models, which read and make the advanced settings.
        /// </summary>
        internal IPrinterTypePool PrinterTypePool { get; set; }

        public IAdvancedPaper AdvancedSettings
        {
            get
            {
                if (_advancedSettings == null && PrinterTypePool != null)
                    _advancedSettings = ReadAdvancedSettings(PrinterTypePool, PrinterType, PaperType, _advancedXml);
                return _advancedSettings;
            }
            set
            {
                _advancedSettings = value;
                _advancedXml = null;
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
            PrinterTypePaper clone = (PrinterTypePaper)MemberwiseClone();
            if (_advancedSettings != null)
                clone._advancedSettings = (IAdvancedPaper)_advancedSettings.Clone();
            return clone;
        }

        /// <summary>
        /// The model's advanced settings for the paper type: read from the XML, else its defaults;
        /// null for a printer type the pool does not know.
        /// </summary>
        internal static IAdvancedPaper ReadAdvancedSettings(IPrinterTypePool printerTypePool, Guid printerType, Guid paperType, string advancedXml)
        {
            PrinterBase.PrinterModelCapabilities model = printerTypePool.GetPrinterModelCapabilities(printerType);
            if (model == null)
                return null;

            IAdvancedPaper defaults = model.CreateAdvancedPaperUiFrontend(paperType);
            if (defaults == null || string.IsNullOrEmpty(advancedXml))
                return defaults;

            using (StringReader reader = new StringReader(advancedXml))
            {
                return (IAdvancedPaper)new XmlSerializer(defaults.GetType()).Deserialize(reader);
            }
        }
    }
}
