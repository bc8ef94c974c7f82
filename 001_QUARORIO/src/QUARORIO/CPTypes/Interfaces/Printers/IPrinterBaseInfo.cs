using System;

namespace QUARORIO.CPTypes.Interfaces.Printers
{
    /// <summary>
    /// The printer type of a printer, e.g. one found on the network.
    /// </summary>
    public interface IPrinterBaseInfo
    {
        Guid PrinterTypeID { get; }

        string PrinterTypeName { get; }
    }
}
