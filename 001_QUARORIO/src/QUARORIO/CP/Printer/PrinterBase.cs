using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using QUARORIO.BasicTypes;
using QUARORIO.BasicTypes.Interfaces;
using QUARORIO.BasicTypes.States;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.PrnShared.LocalPrinterPools;
using QUARORIO.Printers.PrinterUtilities;
using QUARORIO.Tools.Attributes;
using QUARORIO.Tools.XML;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// An installed printer: its printer type, the paper loaded and its current configuration.
    /// Each printer model derives from it (with a public parameterless constructor, its
    /// QUARORIOId and QUARORIOLabel) and says what it is: its licence, inks, native papers and
    /// advanced paper settings. An installed printer is stored as a Printer element (GetXML,
    /// SetXML) and keeps its queue status and errors while the server runs.
    /// </summary>
    [FactoryProductVariant(typeof(AdvancedPaperBase))]
    public abstract class PrinterBase : IInstalledPrinterContainer, IInstalledPrinter
    {
        /// <summary>
        /// The paper loaded in a printer, and the model's media as it is kept in the database.
        /// </summary>
        public class MediaConfiguration
        {
            public Guid PaperType { get; set; }

            public Guid PaperSize { get; set; }

            /// <summary>
            /// The paper (the paper type in the paper size).
            /// </summary>
            public Guid PaperID { get; set; }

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
            CurrentJobSettings = new PrinterJobSettings(Parts);
            CurrentPrintmodeConfigurationForCaliset = new PrintmodeConfigurationForCaliset { CurrentChoosenInkColorDomain = InkColorDomain };
            CurrentInstanceConfigurationForCaliset = new InstanceConfigurationForCaliset { Inks = InkColorDomain.Inks };
            PrinterStatus = QueueStatus.Running;
            PrinterErrorMessagesString = string.Empty;
        }

        private readonly List<KeyValuePair<ErrorType, string>> _errors = new List<KeyValuePair<ErrorType, string>>();

        private string[] _queueMessage;

        /// <summary>
        /// The printer measured the width of its paper.
        /// </summary>
        public event EventHandler<PritnerPaperSizeEventArgs> PrinterPaperSizeChanged;

        /// <summary>
        /// The last error of a kind was cleared.
        /// </summary>
        public event EventHandler<ErrorMsgEventArgs> ErrorSetCleared;

        public event EventHandler<PrinterErrorMessageEventArgs> ErrorStateChanged;

        public event EventHandler NetworkQualityChanged;

        public string PrinterName { get; set; }

        public string PrinterTypeName
        {
            get { return QUARORIOLabelAttribute.GetLabelForType(GetType()); }
        }

        /// <summary>
        /// The printer's label, a Label element.
        /// </summary>
        public string LabelXml { get; set; }

        /// <summary>
        /// The printer's job strips, a DefaultJobStripList element.
        /// </summary>
        public string StripXml { get; set; }

        public QueueStatus PrinterStatus { get; set; }

        /// <summary>
        /// The printer's errors, one a line, then the lines of the queue's status message (as the
        /// database keeps it, set here) that are not among them.
        /// </summary>
        public string PrinterErrorMessagesString
        {
            get { return ErrorMessages(); }
            set
            {
                lock (_errors)
                {
                    _queueMessage = (value ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Except(_errors.Select(e => e.Value)).ToArray();
                }
            }
        }

        public PrinterInitStatus InitStatus { get; set; }

        public bool IsDuplicate { get; set; }

        public NetworkQuality NetworkQualityState { get; protected set; }

        public PrinterJobSettings CurrentJobSettings { get; private set; }

        public PrintmodeConfigurationForCaliset CurrentPrintmodeConfigurationForCaliset { get; private set; }

        /// <summary>
        /// The timer with which a model polls its device's status and inks.
        /// </summary>
        protected Timer StatusAndInkUpdateTimer { get; set; }

        IInstalledPrinter IInstalledPrinterContainer.InstalledPrinter
        {
            get { return this; }
        }

        /// <summary>
        /// The printer as a Printer element: ID, name, printer type, paper, job settings, whether
        /// it needs calibrating, label and strips.
        /// </summary>
        public string GetXML()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement printer = doc.CreateElement("Printer");
            Add(printer, "ID", PrinterID.ToString());
            Add(printer, "Name", PrinterName);
            XmlElement type = Add(printer, "Type", null);
            Add(type, "ID", PrinterTypeID.ToString());
            Add(type, "Name", PrinterTypeName);
            XmlElement media = Add(printer, "Media", null);
            Add(media, "PaperType", Media.PaperType.ToString());
            Add(media, "PaperSize", Media.PaperSize.ToString());
            Add(media, "PaperID", Media.PaperID.ToString());
            XmlElement jobSettings = Add(printer, "JobSettings", null);
            Add(jobSettings, "HorizontalBorderless", XmlConvert.ToString(CurrentJobSettings.HorizontalBorderless));
            Add(jobSettings, "VerticalBorderless", XmlConvert.ToString(CurrentJobSettings.VerticalBorderless));
            Add(printer, "NeedsCalibration", XmlConvert.ToString(CurrentPrintmodeConfigurationForCaliset.NeedsCalibration));
            Add(printer, "LabelXml", null).InnerXml = LabelXml ?? string.Empty;
            Add(printer, "StripXml", null).InnerXml = StripXml ?? string.Empty;
            return printer.OuterXml;
        }

        /// <summary>
        /// Takes the settings of a Printer element; the printer keeps its own ID and type. False
        /// when the XML cannot be read.
        /// </summary>
        public bool SetXML(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlNode printer = doc.DocumentElement;
                PrinterName = printer.ReadXmlNode("Name");
                Media.PaperType = ReadGuid(printer, "Media|PaperType");
                Media.PaperSize = ReadGuid(printer, "Media|PaperSize");
                Media.PaperID = ReadGuid(printer, "Media|PaperID");
                CurrentJobSettings.HorizontalBorderless = printer.ReadXmlNode("JobSettings|HorizontalBorderless") == "true";
                CurrentJobSettings.VerticalBorderless = printer.ReadXmlNode("JobSettings|VerticalBorderless") == "true";
                CurrentPrintmodeConfigurationForCaliset.NeedsCalibration = printer.ReadXmlNode("NeedsCalibration") == "true";
                XmlNode label = printer.GetXmlNode("LabelXml");
                LabelXml = label != null ? label.InnerXml : string.Empty;
                XmlNode strip = printer.GetXmlNode("StripXml");
                StripXml = strip != null ? strip.InnerXml : string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                global::BasicTools.Logging.Logging.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Takes what the XML does not hold: the queue status and its message.
        /// </summary>
        public void CopyData(PrinterBase source)
        {
            PrinterStatus = source.PrinterStatus;
            _queueMessage = source._queueMessage;
        }

        /// <summary>
        /// Asks the licence service for the printer's licence: without one the printer has the
        /// run-time error message.
        /// </summary>
        public void CheckLicense(string message)
        {
            if (License == Licenses.NoLicenseCheck)
                return;

            if (Environment.ProductInfo.IsPrinterLicenseAvailable((uint)License))
                ClearError(ErrorType.Runtime, message);
            else
                SetError(ErrorType.Runtime, message);
        }

        public void SetError(ErrorType type, string message)
        {
            KeyValuePair<ErrorType, string> error = new KeyValuePair<ErrorType, string>(type, message);
            lock (_errors)
            {
                if (_errors.Contains(error))
                    return;
                _errors.Add(error);
            }
            OnErrorStateChanged();
        }

        /// <summary>
        /// Clears an error; when it was the last of its kind, ErrorSetCleared tells of it.
        /// </summary>
        public void ClearError(ErrorType type, string message)
        {
            bool lastOfType;
            lock (_errors)
            {
                if (!_errors.Remove(new KeyValuePair<ErrorType, string>(type, message)))
                    return;
                lastOfType = !_errors.Exists(e => e.Key == type);
            }
            OnErrorStateChanged();
            EventHandler<ErrorMsgEventArgs> cleared = ErrorSetCleared;
            if (lastOfType && cleared != null)
                cleared(this, new ErrorMsgEventArgs(type, message));
        }

        /// <summary>
        /// Drops the status errors the printer reported and the queue message of the last run;
        /// run-time errors (a missing licence) stay.
        /// </summary>
        public void CleanUpErrors()
        {
            lock (_errors)
            {
                _errors.RemoveAll(e => e.Key == ErrorType.Status);
                PrinterErrorMessagesString = string.Empty;
            }
        }

        public void DisposeStatusAndInkUpdateTimer()
        {
            if (StatusAndInkUpdateTimer != null)
            {
                StatusAndInkUpdateTimer.Dispose();
                StatusAndInkUpdateTimer = null;
            }
        }

        private string ErrorMessages()
        {
            lock (_errors)
            {
                return string.Join(global::System.Environment.NewLine, _errors.Select(e => e.Value).Union(_queueMessage));
            }
        }

        private void OnErrorStateChanged()
        {
            EventHandler<PrinterErrorMessageEventArgs> changed = ErrorStateChanged;
            if (changed != null)
                changed(this, new PrinterErrorMessageEventArgs(PrinterID));
        }

        private static Guid ReadGuid(XmlNode node, string path)
        {
            string text = node.ReadXmlNode(path);
            return string.IsNullOrEmpty(text) ? Guid.Empty : new Guid(text);
        }

        private static XmlElement Add(XmlElement parent, string name, string text)
        {
            XmlElement child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            if (text != null)
                child.InnerText = text;
            return child;
        }

        public Guid PrinterTypeID { get; set; }

        public MediaConfiguration Media { get; set; }

        /// <summary>
        /// The printer's current hardware configuration, as calibration sets are bound to it.
        /// </summary>
        public InstanceConfigurationForCaliset CurrentInstanceConfigurationForCaliset { get; set; }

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
