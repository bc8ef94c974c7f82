using System;
using System.Collections.Generic;
using QUARORIO.BasicTypes.Types;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Interfaces.Printers;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The printers installed on the server: their registry, their queue status and actions,
    /// their calibrations, papers and labels, and the printers found on the network.
    /// </summary>
    public interface IPrinterPool
    {
        event EventHandler<PrinterErrorMessageEventArgs> PrinterErrorStateChanged;

        event EventHandler<EventArgs> NetworkQualityChanged;

        bool HasPrintersWithLowNetworkQuality { get; }

        /// <summary>
        /// True when a printer other than the imposition proofer is installed.
        /// </summary>
        bool HasInstalledPrinters { get; }

        /// <summary>
        /// Loads the printers from the database again.
        /// </summary>
        void Refresh();

        int GetPrinterJobCount(Guid printerId);

        void SetPrinterJobCount(Guid printerId, int jobCount);

        /// <summary>
        /// Follows the printer papers' changes and creates the printers' default calibrations.
        /// </summary>
        void InitPrinterConnections();

        LengthUnit GetDefaultLenghtUnit();

        PrinterBase[] GetAllPrinters();

        /// <summary>
        /// The printers of the printer types (Guid.Empty: any).
        /// </summary>
        PrinterBase[] GetAllPrinters(IEnumerable<Guid> printerTypeIDs);

        PrinterBase[] GetPrintersForPaperType(Guid paperType);

        string[] GetNamesFromAllPrinter();

        IPrinterPaper GetPrinterPaper(Guid printerPaperId);

        /// <summary>
        /// Saves a printer (a new one needs a licence) and adds it to the pool.
        /// </summary>
        IQuarorioResult UpdatePrinterPool(PrinterBase printer);

        /// <summary>
        /// Saves a printer already stored.
        /// </summary>
        IQuarorioResult UpdatePrinterPoolOnly(PrinterBase printer);

        PrinterBase GetPrinter(Guid printerID);

        PrinterBase GetPrinter(string printerName);

        string GetPrinterName(Guid printerID);

        /// <summary>
        /// The printer type of an installed printer, or Guid.Empty for an unknown printer.
        /// </summary>
        Guid GetPrinterTypeID(Guid printerID);

        PrinterBase CreateNewPrinter(Guid printerTypeID, bool checkLicenses);

        PrinterBase CreateNewPrinter(string printerTypeName, bool checkLicenses);

        PrinterBase CreatePrinter(Guid printerId, string typeName, bool checkLicenses);

        PrinterBase CreatePrinter(Guid printerID, Guid typeID, bool checkLicenses);

        PrinterBase ClonePrinter(Guid printerID);

        PrinterBase ClonePrinter(PrinterBase prnSource);

        PrinterBase DuplicatePrinter(PrinterBase origPrinter);

        /// <summary>
        /// True when an installed printer is of that printer type.
        /// </summary>
        bool IsPrinterTypeInUse(Guid printerTypeID);

        bool GetPaperSizes(Guid printerID, ref PaperSizeSettings actualPaperSizeSettings, ref PrinterTypeSettings printerTypeSettings, ref bool printHorBorderless, ref bool printVerBorderless);

        bool SetPrinterAction(Guid printerID, PrinterActionType action, string actionXml);

        bool SetPrinterStatus(Guid printerID, int status, string msg);

        /// <summary>
        /// Marks the printer deleted in the database.
        /// </summary>
        bool RemovePrinter(Guid prnID);

        KeyValuePair<string, Guid>[] GetAllActivatedPrinterTypes(PrinterTypeFilter printerTypeFilter);

        List<Guid> GetAllPapersInInstalledPrinters();

        List<PrinterBase> GetAllInstalledPrinters();

        /// <summary>
        /// The printer types of the activated printers, as the filter selects them.
        /// </summary>
        Guid[] GetAllActivatedPrinterTypeIDs(PrinterTypeFilter printerTypeFilter);

        string[] GetAllActivatedPrinterTypeNames(PrinterTypeFilter printerTypeFilter);

        string GetDefaultCaliFilePathName();

        bool GetPrinterCalibration(Guid printerID, CaliContainer.Binding binding, out PrinterCali printerCali);

        bool GetPrinterCalibrationFile(Guid printerID, Guid caliContainerID, out string printerCaliFile, out string printerICC);

        IList<string> InUsePaper(Guid paperId);

        IList<string> InUseStrip(Guid stripId);

        void CreateDefaultPrinterCali(Guid printerID);

        /// <summary>
        /// Gives each printer of a type the set is bound to a printer calibration with the set.
        /// </summary>
        void CreateDefaultPrinterCali(CaliContainer newCaliCont);

        bool HasCalibration(IColorProcessCalibration process, Guid printerId);

        bool HasCalibration(PrinterBase printer);

        bool HasCalibration(Guid caliContainerID, PrinterBase printer);

        bool HasCalibration(CaliContainer caliContainer, PrinterBase printer);

        List<Guid> GetPrintersForThisType(Guid printerTypeID);

        string GetTypeName(Guid id);

        IPrinterBaseInfo[] GetNetworkDiscoveredPrinters();

        void StopNetworkDiscoveryService();

        void Shutdown();

        bool Contains(Guid printerID);

        IQuarorioResult UpdatePrinterCali(Guid printerCaliID);
    }
}
