using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// The papers the printer models come with.
    /// </summary>
    public static class NativePaperUtilities
    {
        /// <summary>
        /// The names of the native papers of every printer model of the system, each once, sorted.
        /// </summary>
        public static List<string> GetNativePapers(ICPSystem cpSystem)
        {
            SortedSet<string> names = new SortedSet<string>();
            foreach (Type printerClass in cpSystem.SystemPools.PrinterTypePool.GetFilteredPrinterTypes(PrinterTypeFilter.ALL).Values)
            {
                names.UnionWith(PrinterFactoryUtil.CreatePrinterModelPart(printerClass).NativePapers);
            }
            return new List<string>(names);
        }
    }
}
