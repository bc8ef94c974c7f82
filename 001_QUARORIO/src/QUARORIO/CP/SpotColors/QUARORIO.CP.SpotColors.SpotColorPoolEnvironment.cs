/*
 * Bundles the database, product info, update collector and four pools that spot color pool code
 * works against. The constructor fixes the database and update collector, while product info and
 * the four pools can be assigned or replaced later through setters. IsValid lets callers confirm
 * that every dependency except the update collector is set before use.
 */
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.ProductInfo;

namespace QUARORIO.CP.SpotColors
{
    public class SpotColorPoolEnvironment
    {
        private ISpotUpdatesCollector _updateCollector;
        private ICPDatabase _systemDB;
        private IProductInfo _productInfo;
        private IPaperPool _paperPool;
        private IPrinterTypePool _printerTypePool;
        private IPrinterPool _printerPool;
        private ICaliContainerPool _caliContainerPool;

        /// <summary>
        /// The four pools stay null here, so IsValid is false until each pool setter has been given
        /// a non-null value.
        /// </summary>
        public SpotColorPoolEnvironment(ICPDatabase systemDB, IProductInfo productInfo, ISpotUpdatesCollector updateCollector)
        {
            _systemDB = systemDB;
            _productInfo = productInfo;
            _updateCollector = updateCollector;
        }
        public ISpotUpdatesCollector UpdateCollector
        {
            get { return _updateCollector; }
        }
        public ICPDatabase SystemDB
        {
            get { return _systemDB; }
        }
        /// <summary>
        /// Unlike SystemDB, this can be swapped after construction, and setting it to null makes
        /// IsValid false.
        /// </summary>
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
        public IPrinterTypePool PrinterTypePool
        {
            get { return _printerTypePool; }
            set { _printerTypePool = value; }
        }
        public IPrinterPool PrinterPool
        {
            get { return _printerPool; }
            set { _printerPool = value; }
        }
        public ICaliContainerPool CaliContainerPool
        {
            get { return _caliContainerPool; }
            set { _caliContainerPool = value; }
        }

        public bool IsValid
        {
            get
            {
                // Stops at the first null it finds, and UpdateCollector is not part of the check.
                return CaliContainerPool != null
                    && SystemDB != null
                    && PaperPool != null
                    && PrinterTypePool != null
                    && PrinterPool != null
                    && ProductInfo != null;
            }
        }

    }
}
