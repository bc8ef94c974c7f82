using System;
using System.Linq;
using QUARORIO.CPTypes.ProductInfo;

namespace CPTools.Pools.Pools
{
  /// <summary>
  /// Represents a single printer class with all releated data.
  /// </summary>
  /// <remarks>
  /// This type is supposed to be threadsafe, provided that PrinterTypeSettings, IsLicensed and TreatAsNonDevelopment are properly initialized during creation.
  /// </remarks>
  internal class PrinterTypePoolEntry
  {
    /// <summary>
    /// Printer Class type
    /// </summary>
    public readonly Type PrinterClassType;

        /// <summary>
    /// Printer Class GUID
    /// </summary>
    public readonly Guid PrinterTypeID;

    /// <summary>
    /// Printer Class name
    /// </summary>
    public readonly string PrinterTypeName;

    /// <summary>
    /// Marks this printer type to be running out of service and no longer supported
    /// </summary>
    public readonly bool OutOfService;

    /// <summary>
    /// License requested for this printer class.
    /// </summary>
    public readonly Licenses License;

    /// <summary>
    /// Equivalent of PrinterSettings for WhiteBox printers
    /// </summary>
    public QUARORIO.CPTypes.Printer.PrinterTypeSettings TypeSettings
    {
      get;
      set;
    }

    /// <summary>
    /// Indicates, if a usable license for this class was found.
    /// </summary>
    public bool IsLicensed
    {
      get;
      set;
    }

    /// <summary>
    /// Indicates, if this class should not be treated as under-development, even if it is marked as such, because its license was already found as of other printer types.
    /// </summary>
    public bool TreatAsNonDevelopment
    {
      get;
      set;
    }

    #region Media Custom Sync

    /// <summary>
    /// Exemplary MediaSyncToken, synchronizing nobody.
    /// </summary>
    private static readonly MediaSyncToken s_syncDone = new MediaSyncToken(null);

    /// <summary>
    /// Currently active MediaSyncToken, or null if none is active, or reference to s_syncDone if the calling thread alone is allowed to MediaCustom.
    /// </summary>
    private MediaSyncToken _syncInProgress;

    /// <summary>
    /// Returns a token only to the one caller that wins the slot; every other caller gets null,
    /// either because the sync already succeeded or after waiting for the current holder to finish.
    /// </summary>
    public IMediaSyncToken BeginMediaSync()
    {
      MediaSyncToken oldToken;
      do
      {
        // Re-read on every pass, because a holder that fails sets the slot back to null and the
        // loop then competes for it again.
        oldToken = _syncInProgress;
        if (oldToken == s_syncDone)
        {
          return null;
        }
        if (oldToken == null)
        {
          MediaSyncToken newToken = new MediaSyncToken(this);
          // Only one thread can swap null for its own token; a thread that loses gets the winner's
          // token back and waits on it instead.
          MediaSyncToken workedToken = System.Threading.Interlocked.CompareExchange(ref _syncInProgress, newToken, null);
          if (workedToken == null)
          {
            return newToken;
          }
          else
          {
            // The losing token was never published, so disposing it only frees its event; its
            // compare against the slot cannot match and leaves the slot alone.
            newToken.Dispose();
            oldToken = workedToken;
          }
        }
      }
      while (oldToken.Wait());
      // Reached when the calling thread already holds the active token; a second token is never
      // handed out for a sync still in progress.
      return null;
    }

    /// <summary>
    /// Marks MediaSync as no longer in progress.
    /// </summary>
    /// <param name="token">The calling token.</param>
    /// <param name="succeeded">True, if the sync process was successfully ended by token's holder, false if it was ended without a successful sync.</param>
    private void SetMediaSyncFinished(MediaSyncToken token, bool succeeded)
    {
      // Each compare only replaces the slot while it still holds this token, so a late or repeated
      // call from an old token cannot overwrite a newer state.
      if (succeeded)
      {
        System.Threading.Interlocked.CompareExchange(ref _syncInProgress, s_syncDone, token);
      }
      else
      {
        System.Threading.Interlocked.CompareExchange(ref _syncInProgress, null, token);
      }
    }

    public bool IsMediaSyncDone
    {
      get
      {
        // Stays true once set, because no code path moves the slot away from s_syncDone.
        return _syncInProgress == s_syncDone;
      }
    }

    /// <summary>
    /// Use MediaSyncToken to proceed Media Sync. Obtain token with PrinterTypePoolEntry.BeginMediaSync().
    /// </summary>
    /// <remarks>
    /// Done via token to allow different thread to complete the sync in a different thread. Also, token guarantees unblocking of waiting calls.
    /// </remarks>
    public interface IMediaSyncToken : IDisposable
    {
      /// <summary>
      /// Set succeeded state. If not called, and token is not disposed, wait call will succeed only once and the second call shall fail.
      /// </summary>
      void SetSucceeded();
    }

    /// <summary>
    /// Token assuring MediaSync exclusivity for a calling thread.
    /// </summary>
    private class MediaSyncToken : IMediaSyncToken
    {
      /// <summary>
      /// Entry all calls are made on.
      /// </summary>
      /// <remarks>
      /// Could be null. This would be a sync-forever token (that is, one that never finishes and does not synchronize anything).
      /// </remarks>
      private readonly PrinterTypePoolEntry _entry;

      /// <summary>
      /// Event, signaling that token is no longer valid.
      /// </summary>
      private readonly System.Threading.ManualResetEvent _done;

      /// <summary>
      /// Thread ID, this token was created on.
      /// </summary>
      private readonly int _creationThreadId;

      /// <summary>
      /// Indicates, if this token was successfully used to complete the synchronization.
      /// </summary>
      private bool _succeeded;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="entry">Parent entry.</param>
      public MediaSyncToken(PrinterTypePoolEntry entry)
      {
        _entry = entry;
        // A token without an entry is created already signalled, so Wait on it never blocks.
        _done = new System.Threading.ManualResetEvent(_entry == null);

        _creationThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
      }

      /// <returns>True, if successful wait was accomplished. False, if called from the same thread as the creator.</returns>
      public bool Wait()
      {
        if (_entry != null)
        {
          // Blocking here would deadlock, because the thread that holds the token would be waiting
          // for itself to finish.
          if (System.Threading.Thread.CurrentThread.ManagedThreadId == _creationThreadId)
          {
            return false;
          }
          else
          {
            try
            {
              _done.WaitOne();
            }
            catch (ObjectDisposedException)
            {
              // The event is only released after it was signalled, so the holder has already finished.
            }
          }
        }
        return true;
      }

      public void SetSucceeded()
      {
        if (_entry != null)
        {
          // Set before the slot and event change, so a following Dispose does not reset the slot
          // back to null.
          _succeeded = true;

          // The slot is updated before the event is signalled, so woken waiters find s_syncDone on
          // their next pass.
          _entry.SetMediaSyncFinished(this, true);
          _done.Set();
        }
      }

      #region IDisposable
      public void Dispose()
      {
        DoDispose(true);
        GC.SuppressFinalize(this);
      }

      ~MediaSyncToken()
      {
        DoDispose(false);
      }

      private void DoDispose(bool disposing)
      {
        // Undoing only a token that did not succeed lets waiters retry; a successful token leaves
        // the slot at s_syncDone.
        if (_entry != null && !_succeeded)
        {
          _entry.SetMediaSyncFinished(this, false);
          // When the finalizer runs this, waiters are still released even though the holder never
          // disposed the token.
          _done.Set();
        }
        if (disposing)
        {
          // The event is released only on an explicit Dispose; a finalizer call leaves it to its
          // own finalization.
          _done.Dispose();
        }
      }
      #endregion
    }

    #endregion

    public PrinterTypePoolEntry(Type printerClassType, Guid printerTypeID, string printerTypeName, Licenses license, bool outOfService = false)
    {
      PrinterClassType = printerClassType;
      PrinterTypeID = printerTypeID;
      PrinterTypeName = printerTypeName;
      License = license;
      OutOfService = outOfService;
      IsLicensed = false;
      TreatAsNonDevelopment = false;
    }
  }
}
