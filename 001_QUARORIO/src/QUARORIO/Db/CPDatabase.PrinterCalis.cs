/*
 * Keeps printer calibrations in memory by ID and hands out new row objects, so callers never hold
 * the stored rows. Set and Remove change the table and call Save under the shared _lock, then
 * report an insert, update or delete to _updates after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer calibrations by their ID; a change is notified.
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
                // Each returned row is a new PrinterCali built by Copy inside the lock, so editing
                // the returned array leaves the table unchanged.
                return _printerCalis.Values.Select(Copy).ToArray();
            }
        }

        bool IDbPrinterCali.Set(PrinterCali printerCali)
        {
            bool inserted;
            lock (_lock)
            {
                // Whether the ID existed before the write decides Insert or Update in the notice.
                // A second Set of the same ID gives Update.
                inserted = !_printerCalis.ContainsKey(printerCali.ID);
                _printerCalis[printerCali.ID] = Copy(printerCali);
                Save();
            }
            // The notice is sent after the lock is left, so handlers run without holding the
            // tables' lock.
            _updates.OnPrinterCali(new UpdateItem(printerCali.ID, inserted ? UpdateItem.ActionFlags.Insert : UpdateItem.ActionFlags.Update));
            return true;
        }

        bool IDbPrinterCali.Remove(Guid printerCaliId)
        {
            lock (_lock)
            {
                // An unknown ID returns false with no Save and no notice.
                if (!_printerCalis.Remove(printerCaliId))
                    return false;
                Save();
            }
            _updates.OnPrinterCali(new UpdateItem(printerCaliId, UpdateItem.ActionFlags.Delete));
            return true;
        }

        private static PrinterCali Copy(PrinterCali row)
        {
            return new PrinterCali { ID = row.ID, CaliContainerDetail = row.CaliContainerDetail, Printer = row.Printer, Calibration = row.Calibration, CalibrationOutdated = row.CalibrationOutdated };
        }
    }
}
