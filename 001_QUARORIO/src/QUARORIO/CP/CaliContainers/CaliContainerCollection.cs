/*
 * Collects calibration sets, drops null entries once so the queries need no check for null sets,
 * and reports the printer types and paper types that the sets' bindings name, each listed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.CaliContainers.Interfaces;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// Calibration sets, by the printer types and paper types of their bindings.
    /// </summary>
    public class CaliContainerCollection : ICaliContainerCollection
    {
        private readonly List<CaliContainer> _caliContainers;

        public CaliContainerCollection(IEnumerable<CaliContainer> caliContainers)
        {
            _caliContainers = caliContainers.Where(c => c != null).ToList();
        }

        public List<Guid> GetSupportedPrinterTypes()
        {
            return _caliContainers.SelectMany(c => c.Bindings).Select(b => b.PrinterType).Distinct().ToList();
        }

        public List<Guid> GetSupportedPaperTypes()
        {
            return _caliContainers.SelectMany(c => c.Bindings).Select(b => b.PaperType).Distinct().ToList();
        }
    }
}
