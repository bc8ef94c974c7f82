using System;

namespace QUARORIO.CPTypes.ProductInfo
{
    /// <summary>
    /// The product's name and licences, as the licence service reports them.
    /// </summary>
    public interface IProductInfo
    {
        /// <summary>
        /// The licences the licence service grants changed.
        /// </summary>
        event EventHandler LicenseUpdate;

        string ProductCaption { get; }

        /// <summary>
        /// True when the licence (a Licenses value) is available.
        /// </summary>
        bool IsLicenseAvailable(uint license);

        /// <summary>
        /// True when a printer licence of that number is available.
        /// </summary>
        bool IsPrinterLicenseAvailable(uint license);

        /// <summary>
        /// Asks the licence service once more for a licence it has not found yet.
        /// </summary>
        bool TryIsLicenseAvailable(Licenses license);

        /// <summary>
        /// Gives back the printer's cookie of a printer licence; Guid.Empty gives back those of the
        /// licence that no printer holds.
        /// </summary>
        void FreePrinterCookie(uint license, Guid printerId);

        /// <summary>
        /// The serial number of the licence dongle; 0 when there is none.
        /// </summary>
        uint UintSerNumber { get; }

        /// <summary>
        /// Takes one cookie of a printer licence for the printer; false when none is left.
        /// </summary>
        bool ReservePrinterCookie(uint license, Guid printerId);
    }
}
