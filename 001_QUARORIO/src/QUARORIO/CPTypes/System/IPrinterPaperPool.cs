using System;
using System.Collections.Generic;
using QUARORIO.CP.DatabaseTab;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The paper settings of the printer types (which paper types a printer type takes, with the
    /// model's advanced settings for each) and of the printers, and their editors.
    /// </summary>
    public interface IPrinterPaperPool
    {
        event PrinterTypePaperChangedEventHandler PrinterTypePaperChanged;

        event EventHandler<EntityChangedEventArgs> PrinterTypePaperPoolChanged;

        List<Guid> GetAllPrinterTypeIDsForPaperType(Guid paperType);

        List<Guid> GetAllPaperTypeIDsForPrinterType(Guid printerType);

        List<IPrinterPaper> GetAllPrinterPapersForPrinterType(Guid printerType, Guid printer);

        PrinterTypePaper GetAdvancedPaperSettings(Guid paperType, Guid printerType);

        List<PrinterTypePaper> GetAdvancedPaperSettings(Guid printerType);

        PrinterTypePaper[] GetAllAdvancedPaperSettings();

        PrinterPaper GetPrinterPaper(Guid paperType, Guid printer);

        /// <summary>
        /// An editor of the printer's settings for the paper type; read-only for Guid.Empty as
        /// printer.
        /// </summary>
        IPrinterPaper GetPrinterInstancePaper(Guid paperType, Guid printerType, Guid printer);

        bool AssignPrinterTypesToPaperWithAdvSettingsAndUpdatePrinterPaperPool(IEnumerable<PrinterTypePaperAssignment> assignmentsToAdd, IEnumerable<PrinterTypePaperAssignment> assignmentToRemove);

        bool UpdatePrinterPaper(PrinterPaper printerPaper, bool doPoolUpdate);

        bool UpdatePrinterPaper(List<IPrinterPaper> printerPapers, bool doPoolUpdate);

        bool UpdatePrinterPaperPool();

        bool RemovePrinterPapers(List<IPrinterPaper> printerPapers, bool removePrinterTypePaper);
    }
}
