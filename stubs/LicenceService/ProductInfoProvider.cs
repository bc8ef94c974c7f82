// Stand-in for the licence service behind IProductInfo (product name, serial number and
// licences), which can't be had here. It names the product and never grants a licence: any
// member that asks for one answers no.
using System;
using QUARORIO.CPTypes.ProductInfo;

namespace CPTools.ProductInfo
{
    /// <summary>
    /// The product information as the licence service would report it, with no licence granted.
    /// </summary>
    public class ProductInfoProvider : IProductInfo
    {
        /// <summary>
        /// The granted licences never change, so this is never raised.
        /// </summary>
        public event EventHandler LicenseUpdate
        {
            add { }
            remove { }
        }

        public string ProductCaption
        {
            get { return "QUARORIO"; }
        }

        public bool IsLicenseAvailable(uint license)
        {
            return false;
        }

        public bool IsPrinterLicenseAvailable(uint license)
        {
            return false;
        }

        public bool TryIsLicenseAvailable(Licenses license)
        {
            return false;
        }

        public bool ReservePrinterCookie(uint license, Guid printerId)
        {
            return false;
        }

        /// <summary>
        /// No printer cookie is ever given out, so there is none to give back.
        /// </summary>
        public void FreePrinterCookie(uint license, Guid printerId)
        {
        }

        /// <summary>
        /// No licence dongle is attached.
        /// </summary>
        public uint UintSerNumber
        {
            get { return 0; }
        }
    }
}
