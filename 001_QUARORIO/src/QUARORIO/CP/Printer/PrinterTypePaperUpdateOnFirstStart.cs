/*
 * Runs a one-time background pass when the database version differs from its workflow-sync
 * version. On a worker thread, it forces initialization of dynamic paper print modes for
 * dynamic-media printer types that derive from HPZSeriesBase. Disposing cancels the pass and ends
 * the thread.
 */
using System;
using BasicTools.Logging;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Printers;


namespace QUARORIO.CP.Printer
{
    public class PrinterTypePaperUpdateOnFirstStart:IDisposable
    {
        /// <summary>
        /// Returns null when the versions match, so callers must allow for a null result before
        /// calling Dispose.
        /// </summary>
        public static PrinterTypePaperUpdateOnFirstStart StartIfNeeded(IPrinterTypePool printerTypePool, IDbInfoDetails dbDetails)
        {
            if (IsSystemFirstStart(dbDetails))
                return new PrinterTypePaperUpdateOnFirstStart(printerTypePool);

            return null;
        }


        public void Dispose()
        {
            KillThread();
        }


        private PrinterTypePaperUpdateOnFirstStart(IPrinterTypePool printerTypePool)
        {
            _printerTypePool = printerTypePool;
            // The worker takes the calling thread's UI and formatting cultures, runs in a
            // multithreaded apartment and starts as soon as the object is built.
            _initializationThread = new System.Threading.Thread(PerformUpdate);
            _initializationThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            _initializationThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            _initializationThread.SetApartmentState(System.Threading.ApartmentState.MTA);
            _initializationThread.Start();
        }

        private void PerformUpdate()
        {
            try
            {
                // Cancellation is checked before the loop and before each printer type, so it
                // takes effect between types, never during one initialization call.
                if (_cancelled)
                    return;

                foreach (var pt in _printerTypePool.GetFilteredPrinterTypes(PrinterTypeFilter.DynamicMediaPrinterTypesOnly))
                {
                    if (_cancelled)
                        return;

                    // Only types derived from HPZSeriesBase are initialized; HPZSeriesBase itself
                    // is not.
                    if (pt.Value.IsSubclassOf(typeof(HPZSeriesBase)))
                        _printerTypePool.ForcedInitDynamicPaperPrintModes(pt.Key);
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the pass and is logged instead of escaping the worker thread,
                // so the remaining types are skipped.
                Logging.Log(ex, ColorProofProductThread.Instance, "PrinterTYpePaper update performed after new installation failed.");
            }
        }


        private static bool IsSystemFirstStart(IDbInfoDetails dbDetails)
        {
            Version dbVersion = dbDetails.DbVersion;
            Version dbWfSyncVersion = dbDetails.DbWfSyncVersion;
            // Version comparison is by value: 5.1 against 5.2 counts as a first start, while equal
            // versions do not.
            return dbVersion != dbWfSyncVersion;
        }

        private void KillThread()
        {
            _cancelled = true;

            if (_initializationThread != null)
            {
                // Waits up to 1000 ms for the thread to finish and aborts it only if it is still
                // running after that. Because the field is then cleared, a second Dispose does
                // nothing more.
                if (_initializationThread.IsAlive && !_initializationThread.Join(1000))
                    _initializationThread.Abort();
                _initializationThread = null;
            }
        }

        private readonly IPrinterTypePool _printerTypePool;
        private System.Threading.Thread _initializationThread;
        private bool _cancelled;
    }
}
