using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer-type and paper-type assignments, by assignment ID.
    /// </summary>
    public partial class CPDatabase : IDbEntities
    {
        private readonly Dictionary<Guid, PrinterTypePaperAssignment> _printerTypePapers = new Dictionary<Guid, PrinterTypePaperAssignment>();

        private PrinterTypePaperTable _printerTypePaperTable;

        public IDbEntities Entities
        {
            get { return this; }
        }

        public IDbPrinterTypePaper PrinterTypePaper
        {
            get { return _printerTypePaperTable ?? (_printerTypePaperTable = new PrinterTypePaperTable(this)); }
        }

        private class PrinterTypePaperTable : IDbPrinterTypePaper
        {
            private readonly CPDatabase _db;

            public PrinterTypePaperTable(CPDatabase db)
            {
                _db = db;
            }

            public PrinterTypePaperAssignment[] Get()
            {
                lock (_db._lock)
                {
                    return _db._printerTypePapers.Values.ToArray();
                }
            }

            public bool Set(IEnumerable<PrinterTypePaperAssignment> assignments)
            {
                lock (_db._lock)
                {
                    foreach (PrinterTypePaperAssignment assignment in assignments)
                        _db._printerTypePapers[assignment.ID] = assignment;
                    return true;
                }
            }

            public bool Remove(IEnumerable<PrinterTypePaperAssignment> assignments)
            {
                lock (_db._lock)
                {
                    foreach (PrinterTypePaperAssignment assignment in assignments)
                        _db._printerTypePapers.Remove(assignment.ID);
                    return true;
                }
            }
        }
    }
}
