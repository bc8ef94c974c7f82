namespace QUARORIO.CPTypes.ProductInfo
{
    /// <summary>
    /// The licences the licence service knows, by their number there: the product parts and the
    /// printer models. NoLicenseCheck marks what needs no licence.
    /// </summary>
    public enum Licenses : uint
    {
        INVALID_LICENSE = 0,
        WHITE_PRODUCT_LIC = 1,
        LAYER_COLOR_LIC = 2,
        PRODUCT_CHAIN_NON_DEV_LIC = 3,
        EPSON_PRINTER_LIC = 100,
        HP_PRINTER_LIC = 101,
        NoLicenseCheck = 0xffffffff,
    }
}
