using System;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// Stores the sets, each replacing the stored one of its ID.
        /// </summary>
        bool SetPrinterCaliContainerObject(CaliContainer[] caliContainers);

        /// <summary>
        /// Stores the activation state of the stored set; false when no set has that ID.
        /// </summary>
        bool SetPrinterCaliContainerActivationStatus(Guid caliContainerID, ActivationStatus status);
    }
}
