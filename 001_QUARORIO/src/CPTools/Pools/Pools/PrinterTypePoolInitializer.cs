using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BasicTools.Logging;
using QUARORIO.Printers;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Tools.Misc;
using QUARORIO.Tools.Attributes;

namespace CPTools.Pools.Pools
{
  /// <summary>
  /// Encapsulates the initializer to outsiders.
  /// </summary>
  /// <remarks>
  /// Only the public functions are meant for the outside.
  /// The Dispose function is purposely public for a naming convention. Dispose frontend and backend when the PrinterTypePoolInitializer is to be freed up/no longer needed.
  /// </remarks>
  public class PrinterTypePoolInitializerFrontend
        : IDisposable
        , QUARORIO.Tools.ControlUtilties.ISetShutdownBehaviour
  {
    /// <summary>
    /// The frontend's backend.
    /// </summary>
    private readonly PrinterTypePoolInitializer _initializer;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="db">A valid database connection to use with the license checking service.</param>
    /// <param name="productInfo">Memory representation of license information</param>
    public PrinterTypePoolInitializerFrontend(QUARORIO.CPTypes.System.ICPDatabase db, QUARORIO.CPTypes.ProductInfo.IProductInfo productInfo)
    {
      // The backend starts its background loading thread as soon as it is constructed.
      _initializer = new PrinterTypePoolInitializer(db, productInfo);
    }

    /// <summary>
    /// Sets most-wanted list of printer types.
    /// Such printer type will be possibly preferred during background "heat up", so that its heat accumulation will be accelerated.
    /// </summary>
    /// <param name="printerTypeIDs">List of printer type IDs to be considered wanted.</param>
    public void SetMostWantedPrinterTypes(Guid[] printerTypeIDs)
    {
      _initializer.SetMostWantedPrinterTypes(printerTypeIDs);
    }

    /// <summary>
    /// Gets the printer type pool initializer.
    /// </summary>
    internal PrinterTypePoolInitializer Initializer
    {
      get
      {
        return _initializer;
      }
    }

    /// <summary>
    /// Dispose all resources.
    /// </summary>
    public void Dispose()
    {
      _initializer.Dispose();
    }

    #region ISetShutdownBehaviour Members

    /// <summary>
    /// Passes the behaviour on to the backend, which uses it when Dispose or finalization stops the
    /// thread.
    /// </summary>
    void QUARORIO.Tools.ControlUtilties.ISetShutdownBehaviour.DefineIndefiniteWaiting(QUARORIO.Tools.ControlUtilties.ShutdownBehaviour behaviour)
    {
      ((QUARORIO.Tools.ControlUtilties.ISetShutdownBehaviour)_initializer).DefineIndefiniteWaiting(behaviour);
    }

    #endregion
  }

  /// <summary>
  /// Manages the task of getting query licensing service.
  /// </summary>
  internal class PrinterTypePoolInitializer : QUARORIO.Tools.ControlUtilties.ISetShutdownBehaviour, IDisposable
  {
    /// <summary>
    /// Database connection to use with the license checking service.
    /// </summary>
    private QUARORIO.CPTypes.System.ICPDatabase _db;

    /// <summary>
    /// Memory representation of license information
    /// </summary>
    private QUARORIO.CPTypes.ProductInfo.IProductInfo _productInfo;

    /// <summary>
    /// The currently created initialization thread.
    /// </summary>
    /// <remarks>
    /// Set to null after initialization thread stops.
    /// </remarks>
    private Thread _initializationThread;

    /// <summary>
    /// Set of finished printer types. This is the final result of this class' work.
    /// </summary>
    private PrinterTypePoolContent _content = new PrinterTypePoolContent();

    /// <summary>
    /// Processed while background thread worked on other tasks.
    /// </summary>
    private PrinterTypePoolContent _pendingTypes = new PrinterTypePoolContent();

    /// <summary>
    /// Targets the number of received most-wanted messages on backend since its creation.
    /// </summary>
    private int _mostWantedUpdateCount = 0;

    /// <summary>
    /// Targets the number of processed most-wanted messages on backend since its creation.
    /// </summary>
    private int _mostWantedUpdateCountProcessed = 0;

    /// <summary>
    /// Most-wanted printer types.
    /// </summary>
    private Guid[] _mostWantedPrinterTypes = null;

    /// <summary>
    /// Constructor.
    /// Initializes a new instance of the <see cref="PrinterTypePoolInitializer"/> class.
    /// </summary>
    /// <param name="db">A valid database connection to use with the license checking service.</param>
    /// <param name="productInfo">Memory representation of license information</param>
    public PrinterTypePoolInitializer(QUARORIO.CPTypes.System.ICPDatabase db, QUARORIO.CPTypes.ProductInfo.IProductInfo productInfo)
    {
      // Both are checked before the thread starts, because the thread uses them straight away.
      if (productInfo == null || db == null)
      {
        System.Diagnostics.Trace.TraceError(string.Format("{0}: {1}: {2}", this.GetType().ToString(), "PrinterTypePoolInitializer", "PrinterTypePoolInitializer: Invalid Environment! Unable to initialize printer type pool correctly."));
        throw new NullReferenceException();
      }
      _db = db;
      _productInfo = productInfo;

      _initializationThread = new Thread(InitializationCode);
      // The background thread takes the caller's cultures, so labels and parsing follow the same
      // culture as the creating thread.
      _initializationThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      _initializationThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      _initializationThread.SetApartmentState(ApartmentState.MTA);
      _initializationThread.Start();
    }

    /// <summary>
    /// Sets most-wanted list of printer types.
    /// Such printer type will be possibly preferred during background "heat up", so that its heat accumulation will be accelerated.
    /// </summary>
    /// <param name="printerTypeIDs">List of printer type IDs to be considered wanted.</param>
    public void SetMostWantedPrinterTypes(Guid[] printerTypeIDs)
    {
      Guid[] defensiveCopy = null;
      if (printerTypeIDs != null)
      {
        defensiveCopy = new Guid[printerTypeIDs.Length];
        Array.Copy(printerTypeIDs, defensiveCopy, printerTypeIDs.Length);
      }
      // The copy is published before the counter goes up, so a reader that sees the new count also
      // reads this list or a later one.
      _mostWantedPrinterTypes = defensiveCopy;
      Interlocked.Increment(ref _mostWantedUpdateCount);
    }

    /// <summary>
    /// Dispose the class.
    /// </summary>
    public void Dispose()
    {
      // The finalizer is suppressed only once the thread has been stopped here.
      if (_initializationThread != null)
      {
        KillThread(_shutdownBehaviour);
        GC.SuppressFinalize(this);
      }
    }

    #region ISetShutdownBehaviour Members
    private QUARORIO.Tools.ControlUtilties.ShutdownBehaviour _shutdownBehaviour;

    void QUARORIO.Tools.ControlUtilties.ISetShutdownBehaviour.DefineIndefiniteWaiting(QUARORIO.Tools.ControlUtilties.ShutdownBehaviour behaviour)
    {
      _shutdownBehaviour = behaviour;
    }
    #endregion

    /// <summary>
    /// Waits for the initializer to finish if in background.
    /// </summary>
    /// <remarks>
    /// Note: Don't lock this too long. Once the Content getter is called, its content is guaranteed to be final.
    /// </remarks>
    public void WaitForEndOfInit()
    {
      if (_initializationThread != null)
      {
        // The thread holds the _content lock for its whole run, so joining first makes sure the
        // pending types below are added to a complete pool.
        _initializationThread.Join();
      }
      LoadAllPendingPrinterTypes();
      lock (_content)
      { // now it doesn't matter.
        PrioritizePrerequisites();
      }
    }

    /// <summary>
    /// Gets the pool's content.
    /// </summary>
    /// <remarks>
    /// Before calling, WaitForEndOfInit() is to be called.
    /// </remarks>
    public PrinterTypePoolContent Content
    {
      get
      {
        return _content;
      }
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~PrinterTypePoolInitializer()
    {
      KillThread(_shutdownBehaviour);
    }

    /// <summary>
    /// Terminates the thread and threadpool, if running.
    /// </summary>
    /// <param name="behaviour">Behaviour to use.</param>
    private void KillThread(QUARORIO.Tools.ControlUtilties.ShutdownBehaviour behaviour)
    {
      if (_initializationThread != null)
      {
        if (_initializationThread.IsAlive)
        {
          // With ContinueAsynchronously the thread gets 100 ms before it is aborted; any other
          // behaviour waits without limit, so Abort is never reached.
          if (!_initializationThread.Join((behaviour == QUARORIO.Tools.ControlUtilties.ShutdownBehaviour.ContinueAsynchronously) ? 100 : Timeout.Infinite))
          {
            _initializationThread.Abort();
          }
        }
        _initializationThread = null;
      }

      // Runs even when there is no initialization thread, so the prerequisite thread is always
      // stopped.
      PrerequisiteAttribute.StopPrerequisiteThread(behaviour);
    }

    /// <summary>
    /// Code executed on initialization thread.
    /// </summary>
    private void InitializationCode()
    {
      LoadPrinterTypesAndEnqueueLicenseChecks();
    }

    /// <summary>
    /// Loads information about all printer types and enqueues license checks.
    /// </summary>
    private void LoadPrinterTypesAndEnqueueLicenseChecks()
    {
      // Held for the whole load, so WaitForEndOfInit and the pending-type loading cannot run
      // against a partly filled pool.
      lock (_content)
      {
        _content.Clear();

        Assembly printersAssembly = typeof(QUARORIO.Printers.EpsonBase).Assembly;
        if (printersAssembly == null)
        {
          throw new NullReferenceException("Loading of Printers.dll Assembly failed!!!");
        }

        Type[] allPrinterTypes = printersAssembly.GetTypes();
        if (allPrinterTypes == null || allPrinterTypes.Length == 0)
        {
          throw new NullReferenceException("Loading of Printers.dll Assembly failed!!!");
        }

        // Get out of support list names
        Dictionary<Guid, string> oosPrinters;
        // If the list cannot be read, the pool continues with no model marked as out of support.
        if (!_db.DBGUI.GetOutOfSupportList(out oosPrinters))
          oosPrinters = new Dictionary<Guid, string>();

        foreach (Type pc in allPrinterTypes)
        {
          Guid id = QUARORIOIdAttribute.GetIdForType(pc);
          if (id != Guid.Empty) // this is the case if pc is no PrinterBase
          {
            string label = QUARORIOLabelAttribute.GetLabelForType(pc);
            if (!string.IsNullOrEmpty(label)) // this is also the case if pc is a PrinterBase, but a dummy derivate (and a proper label is therefore missing).
            {
              Licenses license = PrinterBase.PrinterModelCapabilities.GetPrinterLicense(pc);
              bool isOutOfSupport = oosPrinters.ContainsKey(id);
              PrinterTypePoolEntry entry = new PrinterTypePoolEntry(pc, id, label, license, isOutOfSupport);

              if (QUARORIOUnderDevelopAttribute.GetPrinterUnderDevelop(pc))
              {
                // Models under development without a licence are dropped completely; the rest wait
                // in _pendingTypes until the licence check in LoadAllPendingPrinterTypes.
                if (license != (Licenses)(0xffffffff))
                { // Dealing with components marked under develop. If the license was not found yet, one last attempt is done to get it.
                  // The result is ignored here; the call only gives the licence one more chance
                  // before IsLicenseAvailable is checked at the end of init.
                  _productInfo.TryIsLicenseAvailable(license);
                  _pendingTypes.Add(entry);
                }
              }
              else
              {
                _content.Add(entry);
                ProcessPrerequisiteFor(entry);
              }
            }
          }
        }

        DumpProperties(allPrinterTypes);

        // Runs after both collections are filled, because settings are matched against content and
        // pending entries alike.
        FillPrinterTypeSettings();
      }
    }
    #region printer configuration export

    private void DumpProperties(IEnumerable<Type> allPrinterTypes)
    {
      // The property CSV is a diagnostic: when it cannot be written, the printer types still load.
      try
      {
        System.IO.Directory.CreateDirectory(QUARORIO.BasicTools.SoftwareSuiteEnvironment.GetAppDataPathForSuite() + "PrinterTypePoolInitializer");
        PropertyEvaluator evaluator = new PropertyEvaluator();
        evaluator.Evaluate(allPrinterTypes);
        evaluator.Dump();
      }
      catch (Exception ex)
      {
        Logging.LogException(ex);
      }
    }
    #endregion

    /// <summary>
    /// Converts list of most wanted printer type IDs to a printer type priority for a certain printer type.
    /// </summary>
    /// <param name="mostWanted">List of printer type IDs to priorize.</param>
    /// <param name="printerTypeID">Printer type ID to get the priority for.</param>
    /// <returns>A positive value for wanted printer IDs (higher value = lower index). 0 for unwanted printer IDs.</returns>
    private int GetPrinterTypePriority(Guid[] mostWanted, Guid printerTypeID)
    {
      // Example: for a list of 3 IDs, index 0 gives 3, index 2 gives 1, and an ID not in the list
      // gives 0.
      if (mostWanted != null)
      {
        int idx = Array.IndexOf(mostWanted, printerTypeID);
        if (idx >= 0)
        {
          return mostWanted.Length - idx;
        }
      }
      return 0;
    }

    /// <summary>
    /// Isures that most-wanted list, if updated, gets update.
    /// </summary>
    private void PrioritizePrerequisites()
    {
      // The exchange claims every update up to this count, so each batch of most-wanted updates is
      // enqueued only once, even with several callers.
      int targetedCnt = _mostWantedUpdateCount;

      if (Interlocked.Exchange(ref _mostWantedUpdateCountProcessed, targetedCnt) != targetedCnt)
      {
        Guid[] mostWanted = _mostWantedPrinterTypes;
        if (mostWanted != null)
        {
          foreach (Guid printerTypeID in mostWanted)
          {
            PrinterTypePoolEntry entry = null;
            if (_content.TryGetByPrinterTypeID(printerTypeID, out entry))
            {
              if (Attribute.IsDefined(entry.PrinterClassType, typeof(PrerequisiteAttribute)))
              {
                PrerequisiteAttribute.EnqueuePrerequisiteFor(entry.PrinterClassType, GetPrinterTypePriority(mostWanted, printerTypeID));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Enqueues a prerequisite for the given type, if any.
    /// </summary>
    /// <param name="entry">The entry to enqueue the prerequisite for, if any.</param>
    private void ProcessPrerequisiteFor(PrinterTypePoolEntry entry)
    {
      // Read once so that both the priority here and the later reprioritization work from the same
      // list.
      Guid[] mostWanted = _mostWantedPrinterTypes;
      if (Attribute.IsDefined(entry.PrinterClassType, typeof(PrerequisiteAttribute)))
      {
        PrerequisiteAttribute.EnqueuePrerequisiteFor(entry.PrinterClassType, GetPrinterTypePriority(mostWanted, entry.PrinterTypeID));
      }
      PrioritizePrerequisites();
    }

    /// <summary>
    /// Loads all pending printer types.
    /// </summary>
    private void LoadAllPendingPrinterTypes()
    {
      lock (_content)
      {
        foreach (PrinterTypePoolEntry pendingEntry in _pendingTypes)
        {
          // The licence is checked only now, after the background thread has ended, so the earlier
          // try-call has had time to take effect.
          if (_productInfo.IsLicenseAvailable((uint)pendingEntry.License))
          {
            _content.Add(pendingEntry);
            ProcessPrerequisiteFor(pendingEntry);
          }
        }
        // Cleared after the loop because the content must not change while it is enumerated;
        // unlicensed entries are thrown away.
        _pendingTypes.Clear();
      }
    }

    /// <summary>
    /// Loads printer types settings from DB and assigns them to memory printer type entries.
    /// </summary>
    private void FillPrinterTypeSettings()
    {
      string serializedData;
      // If the settings cannot be read, every entry keeps null TypeSettings.
      if (!_db.DBGUI.GetOutputTypes(out serializedData))
      {
        return;
      }
      try
      {
        System.Xml.XmlDocument myDoc = new System.Xml.XmlDocument();
        myDoc.LoadXml(serializedData);

        System.Xml.XmlNode xmlElement = null;
        // The XML may have a single OutputType as its root, or a root whose OutputType children
        // are walked through as siblings.
        if (myDoc.DocumentElement.Name == "OutputType")
        {
          xmlElement = myDoc.DocumentElement;
        }
        else
        {
          xmlElement = QUARORIO.Tools.XML.XmlTool.GetXmlNode(myDoc.DocumentElement, "OutputType");
        }

        // The walk stops at the first sibling that is not an OutputType, so entries after another
        // element are never read.
        while (xmlElement != null && xmlElement.Name == "OutputType")
        {
          Guid printerTypeID = System.Xml.XmlConvert.ToGuid(QUARORIO.Tools.XML.XmlTool.ReadXmlNode(xmlElement, "ID"));
          PrinterTypePoolEntry entry;
          // Pending entries get their settings too, so a type that is added to the content later
          // already has them.
          if (_content.TryGetByPrinterTypeID(printerTypeID, out entry) || _pendingTypes.TryGetByPrinterTypeID(printerTypeID, out entry))
          {
            QUARORIO.CPTypes.Printer.PrinterTypeSettings printerTypeSettings = QUARORIO.Tools.XML.GenericXmlClassSerializer<QUARORIO.CPTypes.Printer.PrinterTypeSettings>.LoadXmlFromString(xmlElement.OuterXml);
            entry.TypeSettings = printerTypeSettings;
          }
          xmlElement = xmlElement.NextSibling;
        }
      }
      catch (System.Xml.XmlException e)
      {
        System.Diagnostics.Trace.TraceError(string.Format("{0}: {1}: {2}", this.GetType().ToString(), "FillPrinterTypeSettings", e.Message));
        // Rethrowing this way resets the stack trace; the error is logged first and loading then
        // fails on the background thread.
        throw e;
      }
    }

  }
}
