/*
 * Runs Bonjour printer lookups in the background and gathers the printers they find into one
 * shared list. A start call clears the list, bumps an in-flight counter and fires the lookup
 * through an asynchronous delegate whose completion callback adds the results. The callback then
 * decrements the counter and raises PrinterSearchListChanged with a snapshot and the completion
 * flag. The untyped and by-type searches share the counter, so no new search of either kind starts
 * while any lookup is still running. Callers can poll GetSearchList or listen for the event.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace QUARORIO.CP.Printer
{
	#region IPP and USB Printer Search Manager Class

	[ComVisible(false)]
	public class PrinterSearcherManager
	{
		#region Attribute

		/// <summary>
		/// Shared between the caller's thread and the completion callbacks, so every read and write
		/// locks on it.
		/// </summary>
		private ArrayList mPrinterList; 

		/// <summary>
		/// Number of lookups still in flight. It is locked while changed, and zero means the search
		/// is complete.
		/// </summary>
		private SearchCount mSearches;

		/// <summary>
		/// Non-null while a by-type lookup is running. It is also passed as the async state so the
		/// callback can match it.
		/// </summary>
		private GetPrintersFromTypeDelegate mGetBonjourPrintersFromType;

		/// <summary>
		/// Non-null while an untyped lookup is running. It is also matched against the callback's
		/// async state.
		/// </summary>
		private GetPrintersDelegate mGetBonjourPrinters;

		private BonjourPrinterSearcher mBonjourSearcher;

		private PrinterTypePoolEnvironment mEnvironment;
		#endregion // Attributes

		#region Events

		public event PrinterSearchListChangedEventHandler PrinterSearchListChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Returns a shallow copy taken under the lock, so callers can iterate while callbacks keep
		/// adding.
		/// </summary>
		private ArrayList PrinterList
		{
			get 
			{ 
				ArrayList oPrinterList = null;
				
				try
				{
					lock (this.mPrinterList)
					{
						oPrinterList = (ArrayList)this.mPrinterList.Clone();
					}
				}
				catch (Exception ex)
				{
					Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "GetPrinterList", ex.Message);
					throw;
				}

				return oPrinterList;
			}
		}

		private bool SearchComplete
		{
			get
			{
				bool bComplete = false;
				if (this.mSearches.Count == 0)
				{
					bComplete = true;
				}

				return bComplete;
			}
		}

		#endregion // Properties

		#region Constructors

		public PrinterSearcherManager(PrinterTypePoolEnvironment iEnvironment)
		{
			this.mSearches = new SearchCount();
			this.mPrinterList = new ArrayList();
			this.mEnvironment = iEnvironment;
		}

		#endregion // Constructors

		#region Search

		/// <summary>
		/// The counter is raised before BeginInvoke, so SearchComplete reads false at once. A
		/// second call made before the callback runs therefore returns false.
		/// </summary>
		public bool StartSearch()
		{
			bool bStarted = false;

			try
			{
				// A new search starts only when none is running; otherwise false is returned and
				// nothing changes.
				if (this.SearchComplete == true)
				{
					lock (this.mPrinterList)
					{
						this.mPrinterList.Clear();
					}

					if (this.mBonjourSearcher == null)
					{
						this.mBonjourSearcher = new BonjourPrinterSearcher(this.mEnvironment);
					}

					if (this.mGetBonjourPrinters == null)
					{
						lock (this.mSearches)
						{
							this.mSearches.Count++;
						}
						this.mGetBonjourPrinters = new GetPrintersDelegate(this.mBonjourSearcher.GetPrinters);
						this.mGetBonjourPrinters.BeginInvoke(new AsyncCallback(this.BonjourSearchComplete), this.mGetBonjourPrinters);
					}

					bStarted = true;
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "StartSearch", ex.Message);
				throw;
			}

			return bStarted;
		}

		/// <summary>
		/// An empty type ID is refused with false, as is any call made while a lookup is still
		/// running.
		/// </summary>
		public bool StartSearch(Guid iPrinterTypeID)
		{
			bool bStarted = false;

			try
			{
				if ((this.SearchComplete == true) && (iPrinterTypeID != Guid.Empty))
				{
					lock (this.mPrinterList)
					{
						this.mPrinterList.Clear();
					}

					if (this.mBonjourSearcher == null)
					{
						this.mBonjourSearcher = new BonjourPrinterSearcher(this.mEnvironment);
					}

					if (this.mGetBonjourPrintersFromType == null)
					{
						lock (this.mSearches)
						{
							this.mSearches.Count++;
						}
						this.mGetBonjourPrintersFromType = new GetPrintersFromTypeDelegate(this.mBonjourSearcher.GetPrinters);
						this.mGetBonjourPrintersFromType.BeginInvoke(iPrinterTypeID, new AsyncCallback(this.BonjourSearchCompleteFromType), this.mGetBonjourPrintersFromType);
					}

					bStarted = true;
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "StartSearch", ex.Message);
				throw;
			}

			return bStarted;
		}

		/// <summary>
		/// The completion flag is read before the list snapshot, so a true result comes with a list
		/// that already holds every finished lookup's printers.
		/// </summary>
		public bool GetSearchList(out ArrayList oPrinterList)
		{
			bool searchComplete = false;

			try
			{
				searchComplete = this.SearchComplete;
				oPrinterList = this.PrinterList;
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "GetSearchList", ex.Message);
				throw;
			}

			return searchComplete;
		}

		/// <summary>
		/// Bonjour search complete.
		/// </summary>
		private void BonjourSearchComplete(IAsyncResult iAsyncRes)
		{
			try
			{
				// A callback whose state is not the current delegate is ignored and changes
				// nothing.
				if (this.mGetBonjourPrinters == (GetPrintersDelegate)iAsyncRes.AsyncState)
				{
					ICommsItem[] printers = null;
					try
					{
						printers = this.mGetBonjourPrinters.EndInvoke(iAsyncRes);
					}
					catch (Exception lookupEx)
					{
						// A failed lookup still ends this search, so the count and field are released below.
						Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "BonjourSearchComplete", lookupEx.Message);
					}
					if ((printers != null) && (printers.Length != 0))
					{
						for (int i = 0; i < printers.Length; i++)
						{
							lock (this.mPrinterList)
							{
								this.mPrinterList.Add(printers[i]);
							}
						}
					}

					// The count drops before the event fires, so the last finished lookup reports
					// SearchComplete as true. Clearing the delegate field lets a later StartSearch
					// begin a new lookup.
					lock (this.mSearches)
					{
						this.mSearches.Count--;
					}
					this.mGetBonjourPrinters = null;
					if (this.PrinterSearchListChanged != null)
					{
						this.PrinterSearchListChanged(this, new PrinterSearchEventArgs(this.PrinterList, this.SearchComplete));
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "BonjourSearchComplete", ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Bonjour search complete from type.
		/// </summary>
		private void BonjourSearchCompleteFromType(IAsyncResult iAsyncRes)
		{
			try
			{
				// Same flow as the untyped callback, but for the by-type delegate and its field.
				if (this.mGetBonjourPrintersFromType == (GetPrintersFromTypeDelegate)iAsyncRes.AsyncState)
				{
					ICommsItem[] printers = null;
					try
					{
						printers = this.mGetBonjourPrintersFromType.EndInvoke(iAsyncRes);
					}
					catch (Exception lookupEx)
					{
						// A failed lookup still ends this search, so the count and field are released below.
						Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "BonjourSearchCompleteFromType", lookupEx.Message);
					}
					if ((printers != null) && (printers.Length != 0))
					{
						for (int i = 0; i < printers.Length; i++)
						{
							lock (this.mPrinterList)
							{
								this.mPrinterList.Add(printers[i]);
							}
						}
					}

					lock (this.mSearches)
					{
						this.mSearches.Count--;
					}
					this.mGetBonjourPrintersFromType = null;
					if (this.PrinterSearchListChanged != null)
					{
						this.PrinterSearchListChanged(this, new PrinterSearchEventArgs(this.PrinterList, this.SearchComplete));
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}: {1}: {2}", this.GetType().ToString(), "BonjourSearchCompleteFromType", ex.Message);
				throw;
			}
		}

		#endregion // Search
	}

	#endregion // IPP and USB Printer Search Manager Class
}
