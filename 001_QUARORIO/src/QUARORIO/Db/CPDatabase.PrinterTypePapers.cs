/*
 * Holds printer-type/paper-type assignments by their ID and exposes the database as IDbEntities
 * and as the assignment view. Set and Remove take batches, apply every item under _lock and call
 * Save once. No change notice is sent, and the stored objects are handed out as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer-type and paper-type assignments, by assignment ID.
    /// </summary>
    public partial class CPDatabase : IDbEntities, IDbPrinterTypePaper
    {
        private readonly Dictionary<Guid, PrinterTypePaperAssignment> _printerTypePapers = new Dictionary<Guid, PrinterTypePaperAssignment>();

        public IDbEntities Entities
        {
            get { return this; }
        }

        IDbPrinterTypePaper IDbEntities.PrinterTypePaper
        {
            get { return this; }
        }

        PrinterTypePaperAssignment[] IDbPrinterTypePaper.Get()
        {
            lock (_lock)
            {
                // Returns the stored assignment objects themselves in a new array, not copies.
                return _printerTypePapers.Values.ToArray();
            }
        }

        bool IDbPrinterTypePaper.Set(IEnumerable<PrinterTypePaperAssignment> assignments)
        {
            lock (_lock)
            {
                foreach (PrinterTypePaperAssignment assignment in assignments)
                    _printerTypePapers[assignment.ID] = assignment;
                Save();
                return true;
            }
        }

        bool IDbPrinterTypePaper.Remove(IEnumerable<PrinterTypePaperAssignment> assignments)
        {
            lock (_lock)
            {
                foreach (PrinterTypePaperAssignment assignment in assignments)
                    _printerTypePapers.Remove(assignment.ID);
                Save();
                return true;
            }
        }
    }
}
