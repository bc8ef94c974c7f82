using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Printers.PrinterUtilities;
using QUARORIO.Tools.Attributes;
using QUARORIO.Tools.XML;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// An installed printer: its printer type, the paper loaded and its current configuration.
    /// Each printer model derives from it (with a public parameterless constructor, its
    /// QUARORIOId and QUARORIOLabel) and says what it is: its licence, inks, native papers and
    /// advanced paper settings.
    /// </summary>
    public abstract class PrinterBase
    {
        /// <summary>
        /// The paper loaded in a printer, and the model's media as it is kept in the database.
        /// </summary>
        public class MediaConfiguration
        {
            public Guid PaperType { get; set; }

            internal PrinterModelCapabilities Model { get; set; }

            internal IPaperPool PaperPool { get; set; }

            internal IPrinterPaperPool PrinterPaperPool { get; set; }

            /// <summary>
            /// Assigns the model to its native papers that the paper catalogue holds, each with the
            /// model's advanced settings (print mode) for it. A paper already assigned keeps its
            /// settings unless forced.
            /// </summary>
            public void SaveModelMediaToDb(bool force)
            {
                List<PrinterTypePaperAssignment> assignments = new List<PrinterTypePaperAssignment>();
                foreach (string paperName in Model.NativePapers)
                {
                    PaperTypeClass paperType = PaperPool.GetPaperType(paperName);
                    if (paperType == null)
                        continue;

                    PrinterTypePaper existing = PrinterPaperPool.GetAdvancedPaperSettings(paperType.ID, Model.PrinterTypeID);
                    if (existing != null && !force)
                        continue;

                    string advancedXml = QUARORIOXmlSerializableAttribute.GetXML(Model.CreateAdvancedPaperUiFrontend(paperType.ID));
                    assignments.Add(new PrinterTypePaperAssignment(existing != null ? existing.ID : Guid.NewGuid(), Model.PrinterTypeID, paperType.ID, advancedXml));
                }

                if (assignments.Count > 0)
                    PrinterPaperPool.AssignPrinterTypesToPaperWithAdvSettingsAndUpdatePrinterPaperPool(assignments, null);
            }
        }

        /// <summary>
        /// What a printer model can do, as the catalogue and the paper settings ask it.
        /// </summary>
        public class PrinterModelCapabilities
        {
            private readonly PrinterBase _model;

            internal PrinterModelCapabilities(PrinterBase model)
            {
                _model = model;
            }

            public Guid PrinterTypeID
            {
                get { return _model.PrinterTypeID; }
            }

            public Licenses License
            {
                get { return _model.License; }
            }

            public InkColorDomain InkColorDomain
            {
                get { return _model.InkColorDomain; }
            }

            /// <summary>
            /// The names of the papers the model comes with.
            /// </summary>
            public string[] NativePapers
            {
                get { return _model.NativePapers; }
            }

            /// <summary>
            /// True when the printer itself reports its papers and print modes.
            /// </summary>
            public bool HasDynamicMedia
            {
                get { return _model.HasDynamicMedia; }
            }

            public PrinterEnvironment<PrinterModelCapabilities> Environment { get; internal set; }

            /// <summary>
            /// The model's default advanced settings for the paper type.
            /// </summary>
            public IAdvancedPaper CreateAdvancedPaperUiFrontend(Guid paperType)
            {
                return _model.CreateAdvancedPaper(paperType);
            }

            public static Licenses GetPrinterLicense(Type printerClass)
            {
                return PrinterFactoryUtil.CreatePrinterModelPart(printerClass).License;
            }
        }

        protected PrinterBase()
        {
            PrinterID = Guid.NewGuid();
            PrinterTypeID = QUARORIOIdAttribute.GetIdForType(GetType());
            Parts = new PrinterModelCapabilities(this);
            Media = new MediaConfiguration { Model = Parts };
        }

        public Guid PrinterTypeID { get; set; }

        public MediaConfiguration Media { get; set; }

        /// <summary>
        /// The printer's current hardware configuration, as calibration sets are bound to it.
        /// </summary>
        public object CurrentInstanceConfigurationForCaliset { get; set; }

        public Guid PrinterID { get; set; }

        /// <summary>
        /// The model part of the printer: its capabilities.
        /// </summary>
        public PrinterModelCapabilities Parts { get; private set; }

        public PrinterEnvironment<PrinterBase> Environment { get; internal set; }

        public abstract Licenses License { get; }

        protected abstract InkColorDomain InkColorDomain { get; }

        protected abstract string[] NativePapers { get; }

        protected virtual bool HasDynamicMedia
        {
            get { return false; }
        }

        protected abstract IAdvancedPaper CreateAdvancedPaper(Guid paperType);
    }
}
