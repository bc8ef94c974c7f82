/*
 * Keeps calibration sets in memory as XML strings keyed by ID and parses a new CaliContainer on
 * every read, so no caller holds an object the table itself keeps. Every table access holds _lock,
 * and every write calls Save before returning. Both explicit entity properties return the database
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARORIO.CP.CaliContainers;

namespace QUARORIO.Db
{
    /// <summary>
    /// The calibration-set table: each set's XML by its ID.
    /// </summary>
    public partial class CPDatabase : IDbEntities, IDbCaliContainers
    {
        /// <summary>
        /// A change to a returned CaliContainer reaches the table only when it is written back
        /// through one of the set methods.
        /// </summary>
        private readonly Dictionary<Guid, string> _caliContainers = new Dictionary<Guid, string>();

        IDbEntities IDbGUI.Entities
        {
            get { return this; }
        }

        IDbCaliContainers IDbEntities.CaliContainer
        {
            get { return this; }
        }

        CaliContainer[] IDbCaliContainers.Get()
        {
            lock (_lock)
            {
                return _caliContainers.Values.Select(ReadCaliContainer).ToArray();
            }
        }

        CaliContainer IDbCaliContainers.Get(Guid id)
        {
            lock (_lock)
            {
                string xml;
                // An unknown ID gives null rather than an exception.
                return _caliContainers.TryGetValue(id, out xml) ? ReadCaliContainer(xml) : null;
            }
        }

        public bool SetPrinterCaliContainerObject(CaliContainer[] caliContainers)
        {
            lock (_lock)
            {
                foreach (CaliContainer caliContainer in caliContainers)
                {
                    // An existing ID is replaced, so if the array holds duplicate IDs the last one
                    // wins. Save runs once for the whole array.
                    _caliContainers[caliContainer.ID] = caliContainer.GetXml();
                }

                Save();
                return true;
            }
        }

        public bool SetPrinterCaliContainerActivationStatus(Guid caliContainerID, QUARORIO.CPTypes.ActivationStatus status)
        {
            lock (_lock)
            {
                string xml;
                if (!_caliContainers.TryGetValue(caliContainerID, out xml))
                {
                    return false;
                }

                // Only XML is stored, so changing the status is a round trip: parse, set,
                // serialise back.
                CaliContainer caliContainer = ReadCaliContainer(xml);
                caliContainer.ActivationStatus = status;
                _caliContainers[caliContainerID] = caliContainer.GetXml();
                Save();
                return true;
            }
        }

        private static CaliContainer ReadCaliContainer(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            CaliContainer caliContainer = new CaliContainer();
            caliContainer.SetXml(doc.DocumentElement);
            return caliContainer;
        }
    }
}
