using QUARORIO.CPTypes.System;
namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// Holds the paper, printer-paper, printer and unit pools behind IPrinterPaperPools and IUnits.
    /// It only stores references and does no checking, so any of them may be null.
    /// </summary>
    internal class PrinterPaperPoolsHelper : IPrinterPaperPools, IUnits
    {
        /// <summary>
        /// With this constructor PrinterPool stays null until it is assigned through the setter.
        /// </summary>
        public PrinterPaperPoolsHelper(IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IUnitPool unitPool)
        {
            _paperPool = paperPool;
            _printerPaperPool = printerPaperPool;
            _unitsPool = unitPool;
        }

        public PrinterPaperPoolsHelper(IPrinterPool printerPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IUnitPool unitPool)
        {
            _printerPool = printerPool;
            _paperPool = paperPool;
            _printerPaperPool = printerPaperPool;
            _unitsPool = unitPool;
        }

        #region IUnits Members

        /// <summary>
        ///  Pool of units
        /// </summary>
        public IUnitPool Units
        {
            get { return _unitsPool; }
            set { _unitsPool = value; }
        }

        #endregion IUnits Members

        #region IPrinterPaperPools Members

        /// <summary>
        /// Pool of printer types of available printers (connected and disconnected).
        /// </summary>
        public IPrinterTypePool PrinterTypePool
        {
            get { return _printerTypePool; }
            set { _printerTypePool = value; }
        }

        /// <summary>
        /// Pool of printer of available printers (connected and disconnected).
        /// </summary>
        public IPrinterPool PrinterPool
        {
            get { return _printerPool; }
            set { _printerPool = value; }
        }

        /// <summary>
        /// Pool of paper sizes. Paper sizes are template used for print job size and printer paper settings.
        /// </summary>
        public IPaperPool PaperPool
        {
            get { return _paperPool; }
            set { _paperPool = value; }
        }

        /// <summary>
        /// Pool of paper settings on printers.
        /// </summary>
        public IPrinterPaperPool PrinterPaperPool
        {
            get { return _printerPaperPool; }
            set { _printerPaperPool = value; }
        }

        #endregion IPrinterPaperPools Members

        #region Private members

        IPaperPool _paperPool;
        IPrinterPaperPool _printerPaperPool;
        IPrinterPool _printerPool;
        IPrinterTypePool _printerTypePool;
        IUnitPool _unitsPool;

        #endregion Private members
    }
}
