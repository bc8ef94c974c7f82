namespace QUARORIO.CPTypes.ProductInfo
{
    /// <summary>
    /// The product's name and licences, as the licence service reports them.
    /// </summary>
    public interface IProductInfo
    {
        string ProductCaption { get; }

        /// <summary>
        /// The serial number of the licence dongle; 0 when there is none.
        /// </summary>
        uint UintSerNumber { get; }
    }
}
