using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.CaliContainers;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer calibrations by their ID.
    /// </summary>
    public partial class CPDatabase : IDbPrinterCali
    {
        private readonly Dictionary<Guid, PrinterCali> _printerCalis = new Dictionary<Guid, PrinterCali>();

        IDbPrinterCali IDbEntities.PrinterCali
        {
            get { return this; }
        }

        PrinterCali[] IDbPrinterCali.Get()
        {
            lock (_lock)
            {
                return _printerCalis.Values.Select(Copy).ToArray();
            }
        }

        bool IDbPrinterCali.Set(PrinterCali printerCali)
        {
            lock (_lock)
            {
                _printerCalis[printerCali.ID] = Copy(printerCali);
            }
            return true;
        }

        bool IDbPrinterCali.Remove(Guid printerCaliId)
        {
            lock (_lock)
            {
                return _printerCalis.Remove(printerCaliId);
            }
        }

        private static PrinterCali Copy(PrinterCali row)
        {
            return new PrinterCali { ID = row.ID, CaliContainerDetail = row.CaliContainerDetail, Printer = row.Printer, Calibration = row.Calibration, CalibrationOutdated = row.CalibrationOutdated };
        }
    }
}
