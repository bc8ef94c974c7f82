using System;

namespace QUARORIO.Db
{
    /// <summary>
    /// A printer type a paper type is assigned to: its name, its advanced settings for the paper
    /// type, and whether a printer's paper settings use the assignment.
    /// </summary>
    public interface IPrintersForPaperEntry
    {
        Guid PrinterType { get; }

        string PrinterName { get; }

        string AdvancedPaperXml { get; }

        bool IsInUse { get; }
    }
}
