/*
 * Bundles the database accessors, product info, system defaults and printer-related pools into one
 * object. The constructor takes the database, product info, defaults and unit pool, and the other
 * pools are set afterwards through property setters. IsValid then checks the required members and
 * reports the first missing one through tracing. CPPrinterPoolEnvironment adds an updates
 * collector that must also be set. The database-backed properties are not stored; they are read
 * from the database object on every access.
 */
using System;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.CPTypes.ProductInfo;
using System.Diagnostics;
using CPTools.Pools.Pools;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// Variant whose validity also requires an updates collector, in addition to every check made
    /// by the base class.
    /// </summary>
    public class CPPrinterPoolEnvironment : PrinterPoolEnvironment
    {
        public CPPrinterPoolEnvironment(ICPDatabase systemDB, IProductInfo productInfo, ICPSystemDefaults defaults, IUnitPool unitPool)
            : base(systemDB, productInfo, defaults, unitPool)
        {
        }

        public IUpdatesCollector UpdatesCollector
        {
            get { return _updatesCollector; }
            set { _updatesCollector = value; }
        }

        /// <summary>
        /// The collector is checked before the base checks, so when it is missing that is the only
        /// error traced, even if base members are also null.
        /// </summary>
        public override bool IsValid()
        {
            if (UpdatesCollector == null)
            {
                Trace.TraceError("UpdatesCollector == null");
                return false;
            }
            return base.IsValid();
        }

        private IUpdatesCollector _updatesCollector;

    }

    public class PrinterPoolEnvironment
    {
        #region Construction
        public PrinterPoolEnvironment(ICPDatabase systemDB, IProductInfo productInfo,
          ICPSystemDefaults defaults, IUnitPool unitPool)
        {
            _systemDB = systemDB;
            _productInfo = productInfo;
            _defaults = defaults;
            _unitPool = unitPool;
        }
        #endregion Construction

        #region Public members

        /// <summary>
        /// Each read goes through the database object given to the constructor, so that object must
        /// be non-null before this property or IsValid is used.
        /// </summary>
        public IDbCommon DbCommon
        {
            get { return _systemDB.DBCommon; }
        }

        public IDbGUI DbGUI
        {
            get { return _systemDB.DBGUI; }
        }

        public IDbLabelTemplate DbLabelTemplate
        {
            get { return _systemDB.Entities.LabelTemplates; }
        }

        public IProductInfo ProductInfo
        {
            get { return _productInfo; }
            set { _productInfo = value; }
        }

        public ICPSystemDefaults SystemDefaults
        {
            get { return _defaults; }
            set { _defaults = value; }
        }

        public IPaperPool PaperPool
        {
            get { return _paperPool; }
            set { _paperPool = value; }
        }

        public IPrinterTypePool PrinterTypePool
        {
            get { return _printerTypePool; }
            set { _printerTypePool = value; }
        }

        public IPrinterPaperPool PrinterPaperPool
        {
            get { return _printerPaperPool; }
            set { _printerPaperPool = value; }
        }

        public ICaliContainerPool CaliContainerPool
        {
            get { return _caliContainerPool; }
            set { _caliContainerPool = value; }
        }

        public IPrinterCalibrationPool PrinterCalibrationPool
        {
            get { return _printerCalibrationPool; }
            // Only the concrete CPTools PrinterCalibrationPool is accepted. Any other
            // implementation makes the setter throw ArgumentException, and so does null, because
            // null fails the type test.
            set
            {
                _printerCalibrationPool = value;
                if (!(_printerCalibrationPool is CPTools.Pools.Pools.PrinterCalibrationPool))
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns the stored calibration pool cast to its concrete type for use inside this
        /// assembly, or null if none has been set.
        /// </summary>
        internal CPTools.Pools.Pools.PrinterCalibrationPool PrinterCalisInternal
        {
            get { return _printerCalibrationPool as CPTools.Pools.Pools.PrinterCalibrationPool; }
        }

        public IUnitPool UnitPool
        {
            get { return _unitPool; }
            set { _unitPool = value; }
        }

        #endregion Public members

        #region Diagnostics
        /// <summary>
        /// Checks members one at a time in a fixed order and returns false at the first null one,
        /// tracing only that member's name. It returns true only when every checked member is
        /// non-null. Derived classes extend the checks by overriding this method and calling it.
        /// </summary>
        public virtual bool IsValid()
        {
            if (CaliContainerPool == null)
            {
                Trace.TraceError("CaliContainerPool == null");
                return false;
            }

            if (DbCommon == null)
            {
                Trace.TraceError("DbCommon == null");
                return false;
            }

            if (DbGUI == null)
            {
                Trace.TraceError("DbGUI == null");
                return false;
            }

            if (PaperPool == null)
            {
                Trace.TraceError("PaperPool == null");
                return false;
            }

            if (PrinterPaperPool == null)
            {
                Trace.TraceError("PrinterPaperPool == null");
                return false;
            }

            if (ProductInfo == null)
            {
                Trace.TraceError("ProductInfo == null");
                return false;
            }

            if (SystemDefaults == null)
            {
                Trace.TraceError("SystemDefaults == null");
                return false;
            }

            if (UnitPool == null)
            {
                Trace.TraceError("UnitPool == null");
                return false;
            }

            return true;
        }
        #endregion Diagnostics

        #region Private members
        /// <summary>
        /// Backs DbCommon, DbGUI and DbLabelTemplate; it cannot be replaced after construction.
        /// </summary>
        private ICPDatabase _systemDB;
        private IProductInfo _productInfo;
        private ICPSystemDefaults _defaults;
        private IPaperPool _paperPool;
        private IPrinterTypePool _printerTypePool;
        private IPrinterPaperPool _printerPaperPool;
        private ICaliContainerPool _caliContainerPool;
        private IPrinterCalibrationPool _printerCalibrationPool;
        private IUnitPool _unitPool;
        #endregion
    }
}
