using System;
using System.Collections.Generic;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.CaliContainers.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.SpotColors;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.SpotColors
{
    /// <summary>
    /// A spot colour as made for one calibration set. It keeps the calibration sets it last read
    /// from the pool.
    /// </summary>
    public class SpotColorDetail : IEntity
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
            Version = other.Version;
            SpotSetType = other.SpotSetType;
            InputPath = other.InputPath;
            InstallationVersion = other.InstallationVersion;
            AccountName = other.AccountName;
        }

        public Guid ID { get; set; }

        public SpotColor ParentSpotColor { get; set; }

        public Guid Creator { get; set; }

        public ActivationStatus ActivationStatus { get; set; }

        public Guid CaliContainerID { get; set; }

        /// <summary>
        /// The calibration set of the detail as a list: empty when it has none.
        /// </summary>
        public List<Guid> CaliContainerIDs
        {
            get { return CaliContainerID == Guid.Empty ? new List<Guid>() : new List<Guid> { CaliContainerID }; }
        }

        public string Version { get; set; }

        /// <summary>
        /// The version of the package the detail was installed from; empty when made here.
        /// </summary>
        public string InstallationVersion { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// Where the spot colours of the detail are kept.
        /// </summary>
        public SpotDbType SpotSetType { get; set; }

        /// <summary>
        /// The file of the spot colours (a GMX file).
        /// </summary>
        public string InputPath { get; set; }

        public string ParentName
        {
            get { return ParentSpotColor == null ? string.Empty : ParentSpotColor.Name; }
        }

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
