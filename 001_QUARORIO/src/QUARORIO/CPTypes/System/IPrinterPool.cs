using System;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The printers installed on the server.
    /// </summary>
    public interface IPrinterPool
    {
        /// <summary>
        /// The printer type of an installed printer, or Guid.Empty for an unknown printer.
        /// </summary>
        Guid GetPrinterTypeID(Guid printerID);
    }
}
