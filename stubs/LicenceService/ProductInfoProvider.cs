// Stand-in for the licence service behind IProductInfo (product name, serial number and
// licences), which can't be had here. It names the product and never grants a licence: any
// member that asks for one answers no.
using QUARORIO.CPTypes.ProductInfo;

namespace CPTools.ProductInfo
{
    /// <summary>
    /// The product information as the licence service would report it, with no licence granted.
    /// </summary>
    public class ProductInfoProvider : IProductInfo
    {
        public string ProductCaption
        {
            get { return "QUARORIO"; }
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
