/*
 * Keeps in-memory indexes of printer-type-to-paper-type assignments and a list of per-printer
 * paper records, loaded from the database and rebuilt after each change. PreInit can load the
 * database content early with only the paper pool. Init then stores the printer type pool and
 * calls ReloadPrinterPaperPool, which uses that preloaded result once instead of querying again.
 * Lookups read the two assignment dictionaries and the printer paper list, each under its own
 * lock. Write methods save through _db, reload the paper pool's printer assignments and this pool,
 * and raise change events naming the affected paper type IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.System;
using QUARORIO.Printers;
using QUARORIO.Tools.XML;

namespace QUARORIO.CP.SystemImpl
{
	/// <summary>
	/// This is the actual implementation of the IPrinterPaperPool interface. Use it to manage printers' papers like Paper
	/// pool but because a printer has other restrictions on papers than it's computer client counter part, we need this
	/// special IPrinterPaperPool implementation
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class PrinterPaperPool : global::BasicTools.TraceBase<PrinterPaperPool>, IPrinterPaperPool
	{
		#region private fields
		/// <summary>
		/// Database gateway used for every load, set and remove in this class.
		/// </summary>
		private readonly ICPDatabase _db;
		private IPaperPool _paperPool;
		private IPrinterTypePool _printerTypePool;
		private DbContent _preInitResult;

		/// <summary>
		/// Both indexes hold the same PrinterTypePaper objects, keyed once by paper type and once
		/// by printer type. ReloadPrinterPaperPool clears and refills them together, taking the
		/// paper-type lock before the printer-type lock.
		/// </summary>
		private Dictionary<Guid, List<PrinterTypePaper>> _indexByPaperType = new Dictionary<Guid, List<PrinterTypePaper>>();
		private readonly object _indexByPaperTypeLock = new object();
		private Dictionary<Guid, List<PrinterTypePaper>> _indexByPrinterType = new Dictionary<Guid, List<PrinterTypePaper>>();
		private readonly object _indexByPrinterTypeLock = new object();

		/// <summary>
		/// Serializes database loads and guards _preInitResult, so a preloaded result is consumed
		/// by exactly one reload.
		/// </summary>
		private readonly object _loadingLock = new object();

		/// <summary>
		/// Replaced as a whole by each reload that loads printer papers; null until the first such
		/// reload.
		/// </summary>
		private List<PrinterPaper> _printerPapers;
		private readonly object _printerPapersLock = new object();
		#endregion private fields

		#region constructor
		public PrinterPaperPool(ICPDatabase db)
		{
			this._db = db;
		}
		#endregion constructor

		#region <<interface IPrinterPaperPool>>
		#region events
		/// <summary>
		/// This event is raised when something in the PrinterTypePaper pool changed
		/// </summary>
		public event PrinterTypePaperChangedEventHandler PrinterTypePaperChanged;
		public event EventHandler<DatabaseTab.EntityChangedEventArgs> PrinterTypePaperPoolChanged;
		#endregion events

		#region methods
		/// <summary>
		/// Loads database content before a printer type pool is available and keeps it for the next
		/// reload.
		/// </summary>
		public void PreInit(IPaperPool paperPool)
		{
			this._paperPool = paperPool;
			lock (this._loadingLock)
			{
				this._preInitResult = DbContent.Load(this._db, this._paperPool);
			}
		}
		/// <summary>
		/// ReloadPrinterPaperPool filters by installed printer types through _printerTypePool, so
		/// both pools must be stored before the reload runs.
		/// </summary>
		public void Init(IPaperPool paperPool, IPrinterTypePool printerTypePool)
		{
			this._paperPool = paperPool;
			this._printerTypePool = printerTypePool;

			this.ReloadPrinterPaperPool();
		}

		/// <summary>
		/// Returns the distinct printer type IDs in first-seen order, or an empty list when the
		/// paper type has no index entry.
		/// </summary>
		public List<Guid> GetAllPrinterTypeIDsForPaperType(Guid paperType)
		{
			List<Guid> retVal = new List<Guid>();
			lock (this._indexByPaperTypeLock)
			{
				List<PrinterTypePaper> printerTypePapers;
				if (this._indexByPaperType.TryGetValue(paperType, out printerTypePapers))
				{
					foreach (PrinterTypePaper printerTypePaper in printerTypePapers)
					{
						if (!retVal.Contains(printerTypePaper.PrinterType))
						{
							retVal.Add(printerTypePaper.PrinterType);
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Builds one paper controller per distinct paper type assigned to the printer type. A
		/// printer ID of Guid.Empty yields read-only controllers.
		/// </summary>
		public List<IPrinterPaper> GetAllPrinterPapersForPrinterType(Guid printerType, Guid printer)
		{
			List<IPrinterPaper> papers = new List<IPrinterPaper>();
			foreach (Guid paperType in this.GetAllPaperTypeIDsForPrinterType(printerType))
			{
				papers.Add(this.GetPrinterInstancePaper(paperType, printerType, printer));
			}
			return papers;
		}

		public List<Guid> GetAllPaperTypeIDsForPrinterType(Guid printerType)
		{
			List<Guid> retVal = new List<Guid>();

			lock (this._indexByPrinterTypeLock)
			{
				List<PrinterTypePaper> printerTypePapers;
				if (this._indexByPrinterType.TryGetValue(printerType, out printerTypePapers))
				{
					foreach (PrinterTypePaper printerTypePaper in printerTypePapers)
					{
						if (!retVal.Contains(printerTypePaper.PaperType))
						{
							retVal.Add(printerTypePaper.PaperType);
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Searches only the printer type's list and returns the first entry with the matching
		/// paper type, or null when either is missing.
		/// </summary>
		public PrinterTypePaper GetAdvancedPaperSettings(Guid paperType, Guid printerType)
		{
			PrinterTypePaper retVal = null;
			lock (this._indexByPrinterTypeLock)
			{
				List<PrinterTypePaper> paperTypePapers;
				if (this._indexByPrinterType.TryGetValue(printerType, out paperTypePapers))
				{
					retVal = paperTypePapers.Find(delegate(PrinterTypePaper x) { return x.PaperType == paperType; });
				}
			}

			return retVal;
		}

		/// <summary>
		/// Flattens the printer-type index into an array. Each entry lives in exactly one
		/// printer-type list, so nothing appears twice.
		/// </summary>
		public PrinterTypePaper[] GetAllAdvancedPaperSettings()
		{
			List<PrinterTypePaper> papers = new List<PrinterTypePaper>();
			lock (this._indexByPrinterTypeLock)
			{
				foreach (List<PrinterTypePaper> assignmentsForPrinterType in this._indexByPrinterType.Values)
				{
					foreach (PrinterTypePaper assignment in assignmentsForPrinterType)
					{
						papers.Add(assignment);
					}
				}
			}
			return papers.ToArray();
		}
		/// <summary>
		/// When the printer type has no entry, TryGetValue sets retVal to null, so the caller gets
		/// null and not the empty list. Otherwise the caller receives the index's own list.
		/// </summary>
		public List<PrinterTypePaper> GetAdvancedPaperSettings(Guid printerType)
		{
			List<PrinterTypePaper> retVal = new List<PrinterTypePaper>();
			lock (this._indexByPrinterTypeLock)
			{
				this._indexByPrinterType.TryGetValue(printerType, out retVal);
			}

			return retVal;
		}

		/// <summary>
		/// Linear scan matching both IDs. It returns a clone, so callers can edit the result
		/// without changing the pool, or null when nothing matches.
		/// </summary>
		public PrinterPaper GetPrinterPaper(Guid paperType, Guid printer)
		{
			lock (this._printerPapersLock)
			{
				foreach (PrinterPaper pp in this._printerPapers)
				{
					if (pp.PaperTypeID == paperType && pp.PrinterID == printer)
					{
						return (PrinterPaper) pp.Clone();
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The controller gets this pool and the printer type pool so it can look up type-level
		/// settings for the given IDs.
		/// </summary>
		public IPrinterPaper GetPrinterInstancePaper(Guid paperType, Guid printerType, Guid printer)
		{
			PrinterPaperController paper = new PrinterPaperController(this, this._printerTypePool);
			paper.Init(paperType, printerType, printer);

			// Only printer admin clients have Read-Write access rights to printer paper
			if (printer == Guid.Empty)
				paper.AccessRight = PrinterPaperAccessRight.ReadOnly;
			
			return paper;
		}

		/// <summary>
		/// Fills in missing settings XML, removes, then sets, in that order. retVal becomes true if
		/// either database step succeeded, and only then are pools reloaded and the event raised.
		/// Example: the remove fails and the set succeeds, so reload and event still happen but the
		/// method returns false. With nothing to add or remove it returns true without reloading.
		/// </summary>
		public bool AssignPrinterTypesToPaperWithAdvSettingsAndUpdatePrinterPaperPool(IEnumerable<PrinterTypePaperAssignment> assignmentsToAdd, IEnumerable<PrinterTypePaperAssignment> assignmentToRemove)
		{
			IEnumerable<PrinterTypePaperAssignment> setAssignmentList = this.CreateMissingAdvancedSettings(assignmentsToAdd);

			bool retVal = false;
			bool removeSucceeded = true;
			// MoveNext on a fresh enumerator tests for at least one element without counting the
			// sequence.
			if (assignmentToRemove != null && assignmentToRemove.GetEnumerator().MoveNext() == true)
			{
				removeSucceeded = this._db.Entities.PrinterTypePaper.Remove(assignmentToRemove);
				retVal |= removeSucceeded;
			}

			bool setSuccsesed = true;
			if (setAssignmentList != null && setAssignmentList.GetEnumerator().MoveNext() == true)
			{
				setSuccsesed = this._db.Entities.PrinterTypePaper.Set(setAssignmentList);
				retVal |= setSuccsesed;
			}

			bool reloadSucceeded = true;
			if (retVal)
			{
				reloadSucceeded = this.ReloadPools();

				// Collects paper types from both the added and the removed assignments. Duplicates
				// are kept.
				List<Guid> affectedPaperTypeGuids = new List<Guid>();
				if (assignmentsToAdd != null)
				{
					affectedPaperTypeGuids.AddRange(assignmentsToAdd.Select(x => x.PaperType));
				}
				if (assignmentToRemove != null)
				{
					affectedPaperTypeGuids.AddRange(assignmentToRemove.Select(x => x.PaperType));
				}
				if (this.PrinterTypePaperPoolChanged != null)
				{
					this.PrinterTypePaperPoolChanged(this, new DatabaseTab.EntityChangedEventArgs(affectedPaperTypeGuids.ToArray()));
				}
			}

			return removeSucceeded && setSuccsesed && reloadSucceeded;
		}
		/// <summary>
		/// Returns false without writing when the paper or its PrinterTypePaper is null.
		/// PrinterTypePaperChanged is raised after a successful save even when doPoolUpdate is
		/// false. With a pool update, the result is the reload's result.
		/// </summary>
		public bool UpdatePrinterPaper(PrinterPaper printerPaper, bool doPoolUpdate)
		{
			if (printerPaper == null || printerPaper.PrinterTypePaper == null)
			{
				return false;
			}
				
			if (!this._db.Entities.PrinterPaper.Set(printerPaper))
			{
				return false;
			}
			if (this.PrinterTypePaperChanged != null)
			{
				this.PrinterTypePaperChanged(this, new PrinterPaperChangedEventArgs(printerPaper.PaperTypeID, printerPaper.PrinterTypeID));
			}

			if (doPoolUpdate)
			{
				return this.ReloadPools();
			}
			return true;
		}

		/// <summary>
		/// A null list fails and an empty list succeeds with no write. Each item is cast to
		/// PrinterPaperController to reach its PrinterPaper, and all are saved in one batch call.
		/// </summary>
		public bool UpdatePrinterPaper(List<IPrinterPaper> printerPapers, bool doPoolUpdate)
		{
			if (printerPapers == null)
			{
				return false;
			}
			if (printerPapers.Count == 0)
			{
				return true;
			}

			List<PrinterPaper> legacyPaperArray = new List<PrinterPaper>(printerPapers.Count);
			foreach (IPrinterPaper paper in printerPapers)
			{
				PrinterPaper legacyPaper = ((paper as PrinterPaperController).PrinterPaper);

				// Special case for HPZ printer:
				// The color resource is stored in both PrinterPaper.AdvancedSetting AND PrinterTypePaper.AdvancedSetting.
				// In case the color resource was changed by the user, it must be synced.
				if (legacyPaper.AdvancedSettings is HPZ_AdvancedPaper)
				{
					legacyPaper.PrinterTypePaper.AdvancedSettings = legacyPaper.AdvancedSettings;
				}
				
				legacyPaperArray.Add(legacyPaper);
			}

			if (!this._db.Entities.PrinterPaper.Set(legacyPaperArray))
			{
				return false;
			}
		
			if (doPoolUpdate)
			{
				if (!this.ReloadPools())
				{
					return false;
				}
				// The event is raised only when a pool update was requested and the reload
				// succeeded.
				if (this.PrinterTypePaperPoolChanged != null)
				{
					this.PrinterTypePaperPoolChanged(this, new DatabaseTab.EntityChangedEventArgs(printerPapers.Select(pair => pair.PaperTypeID).ToArray()));
				}
			}
			return true;
		}

		bool IPrinterPaperPool.UpdatePrinterPaperPool()
		{
			return this.ReloadPrinterPaperPool();
		}

		/// <summary>
		/// Removes through _db.DBGUI. Only when type assignments are removed as well are the paper
		/// pool's printer assignments reloaded. Otherwise only this pool is rebuilt.
		/// </summary>
		public bool RemovePrinterPapers(List<IPrinterPaper> printerPapers, bool removePrinterTypePaper)
		{
			if (printerPapers == null)
			{
				return false;
			}
			if (printerPapers.Count == 0)
			{
				return true;
			}
			List<PrinterPaper> legacyPaperArray = printerPapers.ConvertAll(x => (x as PrinterPaperController).PrinterPaper);
			if (!this._db.DBGUI.Entities.PrinterPaper.Remove(legacyPaperArray, removePrinterTypePaper))
			{
				return false;
			}

			if (removePrinterTypePaper)
			{
				return this.ReloadPools();
			}

			return this.ReloadPrinterPaperPool();
		}
		#endregion methods
		#endregion <<interface IPrinterPaperPool>>
		#region private methods
		/// <summary>
		/// Returns null for null input, which makes the caller skip the set step. Assignments that
		/// already carry XML pass through unchanged. The others get XML from the settings already
		/// indexed for the same paper and printer type or, failing that, from the printer model's
		/// defaults.
		/// </summary>
		private IEnumerable<PrinterTypePaperAssignment> CreateMissingAdvancedSettings(IEnumerable<PrinterTypePaperAssignment> assignmentsToAdd)
		{
			if (assignmentsToAdd == null)
			{
				return null;
			}

			List<PrinterTypePaperAssignment> retVal = new List<PrinterTypePaperAssignment>();
			foreach (PrinterTypePaperAssignment addAssignment in assignmentsToAdd)
			{
				if (addAssignment.AdvancedXml == null)
				{
					CPTypes.Printer.IAdvancedPaper advancedPaperSettings = null;
					// Getting AdvancedPaperSettings from an existing RIP queue
					// To avoid that the RIP queue's mappings are distorted, retrieving from queue is preferred
					PrinterTypePaper alreadyExisting = this.GetAdvancedPaperSettings(addAssignment.PaperType, addAssignment.PrinterType);
					if (alreadyExisting != null && alreadyExisting.AdvancedSettings != null)
					{
						advancedPaperSettings = alreadyExisting.AdvancedSettings;
					}
					else
					{
						// Get default advanced paper settings, provided that there is no 
						// alreadyExisting advanced paper settings from a RIP queue.
						advancedPaperSettings = this._printerTypePool.GetPrinterModelCapabilities(addAssignment.PrinterType).CreateAdvancedPaperUiFrontend(addAssignment.PaperType);
					}
					
					// Stays empty when neither source produced settings, so the assignment is
					// still stored, with empty XML.
					string advancedSettingsXml = string.Empty;
					if (advancedPaperSettings != null)
					{
						 advancedSettingsXml = QUARORIOXmlSerializableAttribute.GetXML(advancedPaperSettings);
					}

					retVal.Add(new PrinterTypePaperAssignment(addAssignment.ID, addAssignment.PrinterType, addAssignment.PaperType, advancedSettingsXml));
				}
				else
				{
					retVal.Add(addAssignment);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Gives each loaded PrinterPaper the printer type pool reference before the list is
		/// published to readers.
		/// </summary>
		private void InjectPrinterTypePool(PrinterPaper[] subject)
		{
			foreach (PrinterPaper paper in subject)
			{
				paper.PrinterTypePool = this._printerTypePool;
			}
		}

		/// <summary>
		/// Called while ReloadPrinterPaperPool already holds both locks. Monitor locks are
		/// reentrant and are taken here in the same order, so the nested locks do not block.
		/// </summary>
		private void AddToIndexes(PrinterTypePaper entry)
		{
			lock (this._indexByPaperTypeLock)
			{
				Guid keyPaperType = entry.PaperType;
				List<PrinterTypePaper> listForPaperType = null;
				if (!this._indexByPaperType.TryGetValue(keyPaperType, out listForPaperType))
				{
					listForPaperType = new List<PrinterTypePaper>();
					this._indexByPaperType.Add(keyPaperType, listForPaperType);
				}
				listForPaperType.Add(entry);
			}

			lock (this._indexByPrinterTypeLock)
			{
				Guid keyPrinterType = entry.PrinterType;
				List<PrinterTypePaper> listForPrinterType = null;
				if (!this._indexByPrinterType.TryGetValue(keyPrinterType, out listForPrinterType))
				{
					listForPrinterType = new List<PrinterTypePaper>();
					this._indexByPrinterType.Add(keyPrinterType, listForPrinterType);
				}
				listForPrinterType.Add(entry);
			}
		}

		/// <summary>
		/// Used as a set of installed printer instance and model type IDs. Each value is true, and
		/// only ContainsKey is read.
		/// </summary>
		private Dictionary<Guid, bool> GetFilteredPrinterTypeIds()
		{
			SortedList<string, Guid> printerTypeList = this._printerTypePool.GetFilteredPrinterTypeIds(PrinterTypeFilter.InstalledPrinterInstance | PrinterTypeFilter.PrinterModel, includePrintingAgentModelsWithoutPossibleDeviceSetting: false);
			Dictionary<Guid, bool> retVal = new Dictionary<Guid, bool>(printerTypeList.Count);
			foreach (Guid id in printerTypeList.Values)
			{
				retVal.Add(id, true);
			}

			return retVal;
		}

		/// <summary>
		/// Both reloads run even if the first fails, because each result is taken before they are
		/// combined.
		/// </summary>
		private bool ReloadPools()
		{
			bool result1 = this._paperPool.UpdatePrinterAssignmentsInPaperPool();
			bool result2 = this.ReloadPrinterPaperPool();
			return result1 && result2;
		}

		/// <summary>
		/// Loads the data from the database. When finished, the data will be used to update the pools '_indexByPaperType',
		/// '_indexByPrinterType' and '_printerPapers' (in a thread safe manner)
		/// </summary>
		private bool ReloadPrinterPaperPool()
		{
			// Only the database load runs under _loadingLock. The index rebuild uses the index
			// locks afterwards.
			DbContent input = null;
			lock (this._loadingLock)
			{
				// Was data loaded earlier before we have had a PaperPool?
				if (this._preInitResult != null)
				{
					input = this._preInitResult;
					this._preInitResult = null;
				}
				else
				{
					input = DbContent.Load(this._db, this._paperPool);
				}
			}

			// At the moment, _assignments should probably never be null. Only an exception would make it
			// null, which we will catch here by not changing the content of the pool and returning 'false'
			if (input._assignments != null)
			{
				// Assignments for printer types outside this set are left out of the indexes but
				// stay in the database.
				Dictionary<Guid, bool> filteredPrinterTypeIds = this.GetFilteredPrinterTypeIds();
				lock (this._indexByPaperTypeLock)
				{
					lock (_indexByPrinterTypeLock)
					{
						_indexByPaperType.Clear();
						_indexByPrinterType.Clear();
						foreach (PrinterTypePaperAssignment printerTypePaperAssignment in input._assignments)
						{
							Guid printerTypeId = printerTypePaperAssignment.PrinterType;
							if (filteredPrinterTypeIds.ContainsKey(printerTypeId))
							{
								this.AddToIndexes(PrinterTypePaper.Create(this._printerTypePool, printerTypePaperAssignment));
							}
						}
					}
				}
			}

			// At the moment, _printerPapers should probably never be null... Only an exception would make
			// it null, which we will catch here by not changing the content of the pool and returning 'false'.
			if (input._printerPapers != null)
			{
				this.InjectPrinterTypePool(input._printerPapers);

				lock (_printerPapersLock)
				{
					// The array is copied into a new list and swapped in under the lock, so
					// readers see either the old list or the complete new one.
					this._printerPapers = new List<PrinterPaper>(input._printerPapers);
				}
			}

			// Did loading of data from database fail?
			return input._assignments!= null && input._printerPapers!= null;
		}
		#endregion private methods

		#region private classes
		/// <summary>
		/// Immutable snapshot of one database load. A null field marks the part that failed to
		/// load.
		/// </summary>
		private class DbContent
		{
			#region store variables
			public readonly IEnumerable<PrinterTypePaperAssignment> _assignments;
			public readonly PrinterPaper[] _printerPapers;
			#endregion store variables

			#region public methods
			public static DbContent Load(ICPDatabase db, IPaperPool paperPool)
			{
				return new DbContent(LoadAssignments(db, paperPool), LoadPrinterPapers(db));
			}
			#endregion public methods

			#region private methods

			private DbContent(IEnumerable<PrinterTypePaperAssignment> assignments, PrinterPaper[] printerPapers)
			{
				this._assignments = assignments;
				this._printerPapers = printerPapers;
			}

			/// <summary>
			/// Returns null when the database returns null, so the reload leaves the indexes
			/// unchanged. Otherwise it keeps only assignments that have a non-empty ID and a paper
			/// type with a name in the paper pool.
			/// </summary>
			private static IEnumerable<PrinterTypePaperAssignment> LoadAssignments(ICPDatabase db, IPaperPool paperPool)
			{
				PrinterTypePaperAssignment[] assignments = db.Entities.PrinterTypePaper.Get();
				if (assignments == null)
				{
					return null;
				}
				
				List<PrinterTypePaperAssignment> retVal = new List<PrinterTypePaperAssignment>(assignments.Length);
				foreach (PrinterTypePaperAssignment assignment in assignments)
				{
					if (assignment.ID != Guid.Empty && !String.IsNullOrEmpty(paperPool.GetPaperTypeName(assignment.PaperType)))
					{
						retVal.Add(assignment);
					}
				}
				return retVal;
			}
			private static PrinterPaper[] LoadPrinterPapers(ICPDatabase db)
			{
				return db.Entities.PrinterPaper.Get();
			}
			#endregion private methods
		}
		#endregion private classes
	}
}
