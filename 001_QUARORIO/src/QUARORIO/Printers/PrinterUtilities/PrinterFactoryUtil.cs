/*
 * Turns a printer class into its model capabilities and connects each part of a model to the
 * system's pools and settings. Each Create*Environment method passes its arguments to the private
 * Create, which fills a new PrinterEnvironment of the matching part type. The matching
 * Set*Environment method then stores that environment on the part. Only the printer environment
 * carries a printer pool and a printer ID; every other kind gets null and Guid.Empty. The printer
 * and the media configuration also copy the paper pools onto their MediaConfiguration, so their
 * media can look papers up without going through the environment.
 */
using System;
using QUARORIO.CP.Printer;
using QUARORIO.CPInterop;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// Builds the model part of a printer class and joins each part of a model to the system: it
    /// makes the environment for one kind of part and hands it to that part.
    /// </summary>
    public static class PrinterFactoryUtil
    {
        /// <summary>
        /// The capabilities of the printer class, read from an instance of it.
        /// </summary>
        public static PrinterBase.PrinterModelCapabilities CreatePrinterModelPart(Type printerClass)
        {
            // Each call builds a new printer instance only to read its Parts, through the class's
            // public parameterless constructor. Activator throws if the class has no such
            // constructor, and the cast throws InvalidCastException if the class does not derive
            // from PrinterBase.
            return ((PrinterBase)Activator.CreateInstance(printerClass)).Parts;
        }

        public static PrinterEnvironment<PrinterBase> CreatePrinterEnvironment(PrinterBase.PrinterModelCapabilities parts, PrinterBase printer, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, IPrinterPool printerPool, ICaliContainerPool caliContainerPool, Guid printerId, IInterop interop)
        {
            // Of all the factories, only this one passes the printer pool and a real printer ID,
            // because only this environment belongs to a running printer.
            return Create<PrinterBase>(parts, printer, typeSettings, productInfo, installationPath, unitPool, paperPool, printerPaperPool, printerTypePool, printerPool, caliContainerPool, printerId, interop);
        }

        public static PrinterEnvironment<PrinterBase.PrinterModelCapabilities> CreatePrinterModelEnvironment(PrinterBase.PrinterModelCapabilities parts, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, ICaliContainerPool caliContainerPool, IInterop interop)
        {
            // A model environment stands for the printer type alone, so Printer and PrinterPool
            // are null and PrinterID is Guid.Empty; code using this environment must not rely on
            // any of them.
            return Create<PrinterBase.PrinterModelCapabilities>(parts, null, typeSettings, productInfo, installationPath, unitPool, paperPool, printerPaperPool, printerTypePool, null, caliContainerPool, Guid.Empty, interop);
        }

        public static PrinterEnvironment<PrinterCalisetBinding> CreateCalisetEnvironment(PrinterBase.PrinterModelCapabilities parts, PrinterBase printer, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, ICaliContainerPool caliContainerPool, IInterop interop)
        {
            // The calibration-set, job, workflow and media environments may carry a printer, but
            // never a printer pool or ID; a caller with no printer can pass null.
            return Create<PrinterCalisetBinding>(parts, printer, typeSettings, productInfo, installationPath, unitPool, paperPool, printerPaperPool, printerTypePool, null, caliContainerPool, Guid.Empty, interop);
        }

        public static PrinterEnvironment<PrinterJobSettings> CreateJobSettingsEnvironment(PrinterBase.PrinterModelCapabilities parts, PrinterBase printer, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, ICaliContainerPool caliContainerPool, IInterop interop)
        {
            return Create<PrinterJobSettings>(parts, printer, typeSettings, productInfo, installationPath, unitPool, paperPool, printerPaperPool, printerTypePool, null, caliContainerPool, Guid.Empty, interop);
        }

        public static PrinterEnvironment<PrinterWorkflowSettings> CreateWorkflowSettingsEnvironment(PrinterBase.PrinterModelCapabilities parts, PrinterBase printer, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, ICaliContainerPool caliContainerPool, IInterop interop)
        {
            return Create<PrinterWorkflowSettings>(parts, printer, typeSettings, productInfo, installationPath, unitPool, paperPool, printerPaperPool, printerTypePool, null, caliContainerPool, Guid.Empty, interop);
        }

        public static PrinterEnvironment<PrinterMediaConfig> CreateMediaConfigEnvironment(PrinterBase.PrinterModelCapabilities parts, PrinterBase printer, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, ICaliContainerPool caliContainerPool, IInterop interop)
        {
            return Create<PrinterMediaConfig>(parts, printer, typeSettings, productInfo, installationPath, unitPool, paperPool, printerPaperPool, printerTypePool, null, caliContainerPool, Guid.Empty, interop);
        }

        /// <summary>
        /// The printer and its media get the environment.
        /// </summary>
        public static void SetPrinterEnvironment(PrinterEnvironment<PrinterBase> environment, PrinterBase printer)
        {
            // The environment is stored first and its pools are then read from it. A null
            // environment or a printer whose Media is null fails here with a
            // NullReferenceException.
            printer.Environment = environment;
            // The media gets the same paper pool objects as the environment, so paper lookups on
            // the printer's media and on its environment use the same pools.
            SetMediaEnvironment(printer.Media, environment.PaperPool, environment.PrinterPaperPool);
        }

        public static void SetPrinterModelEnvironment(PrinterEnvironment<PrinterBase.PrinterModelCapabilities> environment, PrinterBase.PrinterModelCapabilities capabilities)
        {
            // Unlike the printer and media-config setters, this one only stores the environment;
            // capabilities have no media of their own to wire.
            capabilities.Environment = environment;
        }

        public static void SetCalisetEnvironment(PrinterEnvironment<PrinterCalisetBinding> environment, PrinterCalisetBinding calisetBinding)
        {
            // Assigning a second environment replaces the first; nothing here keeps or compares an
            // earlier one.
            calisetBinding.Environment = environment;
        }

        public static void SetJobSettingsEnvironment(PrinterEnvironment<PrinterJobSettings> environment, PrinterJobSettings jobSettings)
        {
            jobSettings.Environment = environment;
        }

        public static void SetWorkflowSettingsEnvironment(PrinterEnvironment<PrinterWorkflowSettings> environment, PrinterWorkflowSettings workflowSettings)
        {
            workflowSettings.Environment = environment;
        }

        /// <summary>
        /// The media configuration and its media get the environment.
        /// </summary>
        public static void SetMediaConfigEnvironment(PrinterEnvironment<PrinterMediaConfig> environment, PrinterMediaConfig mediaConfig)
        {
            mediaConfig.Environment = environment;
            // Media is set in the PrinterMediaConfig constructor, so a config built through that
            // constructor always has media to receive the pools.
            SetMediaEnvironment(mediaConfig.Media, environment.PaperPool, environment.PrinterPaperPool);
        }

        private static void SetMediaEnvironment(PrinterBase.MediaConfiguration media, IPaperPool paperPool, IPrinterPaperPool printerPaperPool)
        {
            // Only the two paper pools are copied onto the media; the unit, type and calibration
            // pools stay reachable solely through the environment.
            media.PaperPool = paperPool;
            media.PrinterPaperPool = printerPaperPool;
        }

        private static PrinterEnvironment<TPart> Create<TPart>(PrinterBase.PrinterModelCapabilities parts, PrinterBase printer, PrinterTypeSettings typeSettings, IProductInfo productInfo, string installationPath, IUnitPool unitPool, IPaperPool paperPool, IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool, IPrinterPool printerPool, ICaliContainerPool caliContainerPool, Guid printerId, IInterop interop)
        {
            // The arguments are not checked, so any null passed in is stored as it is. A
            // PrinterEnvironment can only be built inside this assembly, because its constructor
            // and setters are internal.
            return new PrinterEnvironment<TPart>
            {
                Parts = parts,
                Printer = printer,
                TypeSettings = typeSettings,
                ProductInfo = productInfo,
                InstallationPath = installationPath,
                UnitPool = unitPool,
                PaperPool = paperPool,
                PrinterPaperPool = printerPaperPool,
                PrinterTypePool = printerTypePool,
                PrinterPool = printerPool,
                CaliContainerPool = caliContainerPool,
                PrinterID = printerId,
                Interop = interop,
            };
        }
    }
}
