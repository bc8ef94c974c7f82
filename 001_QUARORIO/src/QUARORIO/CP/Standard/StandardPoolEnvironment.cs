using QUARORIO.Db;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.Standard
{
    /// <summary>
    /// Standard pool envirnonment
    /// </summary>
    public class StandardPoolEnvironment
    {
        /// <summary>
        /// Member holds system database object
        /// </summary>
        private readonly ICPDatabase _systemDB;

        /// <summary>
        /// Member holds printer pool object
        /// </summary>
        private readonly IPrinterPool _printerPool;

        /// <summary>
        /// Member holds cali container pool object
        /// </summary>
        private readonly ICaliContainerPool _caliContainerPool;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="systemDB">system database</param>
        /// <param name="caliContainerPool">cali container pool</param>
        /// <param name="printerPool">printer pool</param>
        public StandardPoolEnvironment(ICPDatabase systemDB, ICaliContainerPool caliContainerPool, IPrinterPool printerPool)
        {
            // Arguments are stored without null checks; IsValid reports whether the pools and
            // database interfaces are present.
            this._systemDB = systemDB;
            this._caliContainerPool = caliContainerPool;
            this._printerPool = printerPool;
        }

        /// <summary>
        /// Gets the database common interface
        /// </summary>
        public IDbCommon DbCommon
        {
            // Forwarded on each call, so it reflects the database object's current value rather
            // than one captured at construction.
            get { return _systemDB.DBCommon; }
        }

        /// <summary>
        /// Gets the database gui interface
        /// </summary>
        public IDbGUI DbGUI
        {
            get { return _systemDB.DBGUI; }
        }

        /// <summary>
        /// get printer pool object
        /// </summary>
        public IPrinterPool PrinterPool
        {
            get { return _printerPool; }
        }

        /// <summary>
        /// Get cali container pool object
        /// </summary>
        public ICaliContainerPool CaliContainerPool
        {
            get { return _caliContainerPool; }
        }

        /// <summary>
        /// Checks is StandardPoolEnvironment initialized
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Reads DbCommon and DbGUI through _systemDB, so this throws rather than returning
                // false when the system database was passed as null.
                return CaliContainerPool != null && DbCommon != null &&
                       DbGUI != null && PrinterPool != null;
            }
        }
    }
}
