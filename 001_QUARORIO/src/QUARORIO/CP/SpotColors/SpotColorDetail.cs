using System;
using System.Collections.Generic;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.CaliContainers.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.SpotColors
{
    /// <summary>
    /// A spot colour as made for one calibration set. It keeps the calibration sets it last read
    /// from the pool.
    /// </summary>
    public class SpotColorDetail
    {
        public SpotColorDetail()
        {
        }

        /// <summary>
        /// A copy without parent spot colour.
        /// </summary>
        public SpotColorDetail(SpotColorDetail other)
        {
            ID = other.ID;
            Creator = other.Creator;
            ActivationStatus = other.ActivationStatus;
            CaliContainerID = other.CaliContainerID;
        }

        public Guid ID { get; set; }

        public SpotColor ParentSpotColor { get; set; }

        public Guid Creator { get; set; }

        public ActivationStatus ActivationStatus { get; set; }

        public Guid CaliContainerID { get; set; }

        public bool IsQUARORIO
        {
            get { return Creator == QUARORIO.CP.Standard.Standard.QUARORIOCreatorID; }
        }

        public ICaliContainerCollection CaliContainers { get; private set; }

        /// <summary>
        /// Reads the detail's calibration set again from the pool (none without a pool).
        /// </summary>
        public ICaliContainerCollection GetCaliContainerCollection(ICaliContainerPool caliContainerPool)
        {
            List<CaliContainer> caliContainers = new List<CaliContainer>();
            if (caliContainerPool != null && CaliContainerID != Guid.Empty)
            {
                caliContainers.Add(caliContainerPool.Get(CaliContainerID));
            }

            CaliContainers = new CaliContainerCollection(caliContainers);
            return CaliContainers;
        }
    }
}
