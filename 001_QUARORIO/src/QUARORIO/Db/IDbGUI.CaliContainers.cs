using QUARORIO.CP.CaliContainers;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// Stores the sets, each replacing the stored one of its ID.
        /// </summary>
        bool SetPrinterCaliContainerObject(CaliContainer[] caliContainers);
    }
}
