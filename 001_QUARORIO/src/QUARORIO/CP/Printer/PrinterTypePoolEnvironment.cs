/*
 * Bundles the database and the pools that printer-type code needs into one object passed around as
 * a unit. Only the database, product info and unit pool are set by the constructor. The other
 * pools and the interop object stay null until their setters are called.
 */
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Db;

namespace QUARORIO.CP.Printer
{
    public class PrinterTypePoolEnvironment
	{
		public ICPDatabase _systemDB;
		private IProductInfo _productInfo;
		private IPaperPool _paperPool;
		private IPrinterPaperPool _printerPaperPool;
        private IUnitPool _unitPool;
		private ICaliContainerPool _caliContainerPool;
        private QUARORIO.CPInterop.IInterop _interop;
		private IPrinterPool _printerPool;

		public PrinterTypePoolEnvironment(ICPDatabase systemDB, IProductInfo productInfo, IUnitPool unitPool)
		{
			this._systemDB = systemDB;
			this._productInfo = productInfo;
		    this._unitPool = unitPool;
		}

		/// <summary>
		/// Passes straight through to the system database, so reading it when that database is null
		/// throws.
		/// </summary>
		public IDbCommon DbCommon
		{
			get { return _systemDB.DBCommon; }
		}

        public IDbGUI DbGUI
		{
			get { return _systemDB.DBGUI; }
		}
        
        public QUARORIO.CPInterop.IInterop Interop
        {
            get
            {
                return _interop;
            }
            set
            {
                _interop = value;
            }
        }

        public IProductInfo ProductInfo 
		{
			get { return _productInfo; }
			set { _productInfo = value; }
		}

		public IPaperPool PaperPool
		{
			get { return _paperPool; }
			set { _paperPool = value; }
		}

		public IPrinterPaperPool PrinterPaperPool 
		{
			get { return _printerPaperPool; }
			set { _printerPaperPool = value; }
		}

        public IUnitPool UnitPool 
		{
			get { return _unitPool; }
			set { _unitPool = value; }
		}

        public ICaliContainerPool CaliContainerPool 
		{
			get { return _caliContainerPool; }
			set { _caliContainerPool = value; }
		}

		public IPrinterPool PrinterPool
		{
			get { return _printerPool; }
			set { _printerPool = value; }
		}
	}
}
