using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;

namespace CPTools.Pools.Pools
{
    /// <summary>
    /// The printers' calibrations, one for each printer and calibration-set detail it was made
    /// from. They are kept in the database only: every call reads or writes the table.
    /// </summary>
    public class PrinterCalibrationPool : IPrinterCalibrationPool
    {
        private readonly ICPDatabase _db;

        public PrinterCalibrationPool(ICPDatabase db)
        {
            _db = db;
        }

        private IDbPrinterCali Table
        {
            get { return _db.Entities.PrinterCali; }
        }

        public IQuarorioResult GetPrinterCaliForPrinter(Guid printerId, out PrinterCaliColection printerCalis)
        {
            printerCalis = new PrinterCaliColection();
            printerCalis.AddRange(Table.Get().Where(c => c.Printer == printerId));
            return QuarorioResultFactory.GetSuccess();
        }

        public IQuarorioResult GetPrinterCaliOrCustom(Guid printerCaliId, out PrinterCali printerCali)
        {
            printerCali = Table.Get().FirstOrDefault(c => c.ID == printerCaliId);
            return printerCali != null ? QuarorioResultFactory.GetSuccess() : QuarorioResultFactory.GetCustomError(Resources.PrinterCalibrationPool_PrinterCaliNotFound);
        }

        public IQuarorioResult RemovePrinterCalibrationsForPrinter(Guid printerId)
        {
            foreach (PrinterCali cali in Table.Get().Where(c => c.Printer == printerId))
            {
                if (!Table.Remove(cali.ID))
                    return QuarorioResultFactory.GetCustomError(Resources.PrinterCalibrationPool_WriteFailed);
            }
            return QuarorioResultFactory.GetSuccess();
        }

        public List<PrinterCali> Get(CaliContainer caliContainer)
        {
            return Table.Get().Where(c => caliContainer.DetailList.ContainsKey(c.CaliContainerDetail)).ToList();
        }

        /// <summary>
        /// Writes the printer's calibration for the detail, starting from the detail's initial
        /// calibration: a new one for Guid.Empty, else the existing one of that ID.
        /// </summary>
        public IQuarorioResult SetPrinterCali(PrinterBase printer, CaliContainerDetail detail, bool needsCalibration, Guid existingId)
        {
            PrinterCali cali = new PrinterCali
            {
                ID = existingId == Guid.Empty ? Guid.NewGuid() : existingId,
                CaliContainerDetail = detail.ID,
                Printer = printer.PrinterID,
                Calibration = detail.InitialCalibration,
                CalibrationOutdated = needsCalibration,
            };
            return Table.Set(cali) ? QuarorioResultFactory.GetSuccess() : QuarorioResultFactory.GetCustomError(Resources.PrinterCalibrationPool_WriteFailed);
        }

        /// <summary>
        /// True when the printer has a calibration from one of the details.
        /// </summary>
        public bool HasCalibration(Guid printerId, List<Guid> detailIds)
        {
            return Table.Get().Any(c => c.Printer == printerId && detailIds.Contains(c.CaliContainerDetail));
        }

        /// <summary>
        /// True when the printer has a calibration from a detail of the set.
        /// </summary>
        public bool HasCalibration(CaliContainer caliContainer, Guid printerId)
        {
            return HasCalibration(printerId, caliContainer.DetailList.Keys.ToList());
        }
    }
}
