/*
 * Holds a network-found printer's type ID, type name and address, set once by the constructors and
 * read-only outside the class.
 */
using System;
using QUARORIO.CP.Printer;
using QUARORIO.CP.Zeroconfig.Interfaces;
using QUARORIO.CPTypes.Interfaces.Printers;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.CPClasses
{
    /// <summary>
    /// A printer found on the network: its printer type and its address.
    /// </summary>
    public class NetworkPrinter : IPrinterBaseInfo, ICommsItem
    {
        public NetworkPrinter(Guid printerTypeId, string printerTypeName, string ipAddress, IPrinterPool printerPool)
        {
            PrinterTypeID = printerTypeId;
            PrinterTypeName = printerTypeName;
            IPAddress = ipAddress;
        }

        /// <summary>
        /// Uses the alias entry's ID and name and the service's first resolved address, so the host
        /// entry needs at least one address.
        /// </summary>
        public NetworkPrinter(PrinterAliasContainer printerType, IResolvableService service, IPrinterPool printerPool)
            : this(printerType.ID, printerType.Name, service.HostEntry.AddressList[0].ToString(), printerPool)
        {
        }

        public Guid PrinterTypeID { get; private set; }

        public string PrinterTypeName { get; private set; }

        public string IPAddress { get; private set; }
    }
}
