/*
 * Builds the client action pool, seeds it with jobs that are already ready, starts its worker
 * thread and turns database change notifications into queued pool events. Calls go in order:
 * CreateActionPool, then StartActionPool, then Shutdown, which undoes both. All state is static
 * and the pool itself lives in CpActionPoolSingleton, so a process holds one pool at a time. The
 * pool looks printers up through GetPrinterById, which reads the printer pool that StartActionPool
 * stores and Shutdown clears.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using QUARORIO.BasicTypes.Interfaces;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.PrnShared;
using QUARORIO.PrnShared.Api;
using QUARORIO.PrnShared.Common;
using QUARORIO.PrnShared.Common.Db;
using QUARORIO.PrnShared.LocalPrinterPools;

namespace CPTools.Pools.Pools
{
	public class PrinterClientSubsystemComposer
	{
		/// <summary>
		/// Set only after the pool thread is started, so later Start calls don't start it again and
		/// Shutdown only stops a thread that is running.
		/// </summary>
		private static bool _isActionPoolRunning;
		/// <summary>
		/// Read by GetPrinterById; null before StartActionPool and after Shutdown, and lookups
		/// throw then.
		/// </summary>
		private static IPrinterPool _printerPool;
		/// <summary>
		/// Kept so its handlers can be detached when it is replaced or on Shutdown.
		/// </summary>
		private static IUpdatesCollector _updatesCollector;

		public static void InitPrinterDriverFactory()
		{
			DriverFactory.InitIfRequired(new Assembly[0]);
		}

		public static void CreateActionPool(IDbClientServerActions db, IDbJobAccessManaged initialJobReadDb)
		{
            if (db == null)
			{
				throw new InvalidOperationException("Missing parameters during initialization of action pool.");
			}

			// A second call throws until Shutdown has set Pool back to null.
			if (CpActionPoolSingleton.Pool != null)
			{
				throw new InvalidOperationException("Creation of action pool seems to be called twice");
			}
			CpActionClientPool cpActionClientPool = new CpActionClientPool(db);
            // This callback works only once StartActionPool has stored a printer pool.
            cpActionClientPool.GetPrinterByIdCallback = GetPrinterById;
			CpActionPoolSingleton.Pool = cpActionClientPool;
            CpActionPoolSingleton.Pool.Attached += ActiveJobPoolFrontend.Pool_Attached;
			// The pool thread calls DoRegularWork repeatedly; Shutdown removes this handler again.
			CpActionPoolSingleton.PoolThread.DoRegularWork += cpActionClientPool.DoRegularWork;

			// Jobs that are ready before any notification arrives are queued here as NewJob with
			// an unknown state; a null list queues nothing.
			List<Guid> allReadyJobIds = initialJobReadDb.GetAllReadyJobIds();
			if (allReadyJobIds != null)
			{
				foreach (var jobId in allReadyJobIds)
				{
                    cpActionClientPool.EnqueueJobEvent(new DbUpdateEventArgs(DbUpdateEventType.NewJob, jobId, EssentialJobInfo.States.JOB_UNKNOWN));
				}
			}

		}

		public static void StartActionPool(IPrinterPool printerPool, IUpdatesCollector updatesCollector)
		{
            if (printerPool == null || updatesCollector == null)
            {
                throw new InvalidOperationException("Missing parameters during initialization of action pool.");
            }

            // ugly but normaly client pool subsystem is only used in one `cp-processes`
            _printerPool = printerPool;

            // A repeated call while running skips the start but still swaps the printer pool and
            // the collector.
            if (!_isActionPoolRunning)
			{
                if (CpActionPoolSingleton.Pool == null)
                {
                    throw new InvalidOperationException("Action pool isn't created jet. Call CreateActionPool before.");
                }
                _isActionPoolRunning = true;
                CpActionPoolSingleton.PoolThread.Start();
            }

            if (_updatesCollector != null)
            {
                _updatesCollector.UpdatesJobsEvent -= collector_UpdatesJobsEvent;
                _updatesCollector.UpdatesCpActionsEvent -= updatesCollector_UpdatesCpActionsEvent;
            }

            _updatesCollector = updatesCollector;
            // A second call without Shutdown moves the handlers from the previous collector to
            // this one, so each update is enqueued once.
            _updatesCollector.UpdatesJobsEvent += collector_UpdatesJobsEvent;
            _updatesCollector.UpdatesCpActionsEvent += updatesCollector_UpdatesCpActionsEvent;
		}


        private static void updatesCollector_UpdatesCpActionsEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            // If no pool exists, for example after Shutdown, the update is dropped.
            CpActionClientPool actionPool = CpActionPoolSingleton.Pool as CpActionClientPool;
            if (actionPool == null)
            {
                return;
            }

            if (fullRefresh)
            {
                // RefreshAll is queued ahead of the single items, so they are still handled after
                // the full refresh.
                actionPool.EnqueueActionLoadRequest(null, new DbUpdateEventArgs(DbUpdateEventType.RefreshAll, Guid.Empty, EssentialJobInfo.States.JOB_UNKNOWN));
            }
            foreach (var update in updateIDs)
            {
                // Flags are tested in the order Insert, Update or StatusChange, Delete, and only
                // the first match is queued; an item with Insert and Delete gives only
                // CpActionInsert, and an item with none of them queues nothing.
                if ((update.Action & (uint)UpdateItem.ActionFlags.Insert) != 0)
                {
                    actionPool.EnqueueActionLoadRequest(null, new DbUpdateEventArgs(DbUpdateEventType.CpActionInsert, update.ID, EssentialJobInfo.States.JOB_UNKNOWN));
                }
                else if ((update.Action & (uint)(UpdateItem.ActionFlags.Update | UpdateItem.ActionFlags.StatusChange)) != 0)
                {
                    actionPool.EnqueueActionLoadRequest(null, new DbUpdateEventArgs(DbUpdateEventType.CpActionUpdate, update.ID, EssentialJobInfo.States.JOB_UNKNOWN));
                }
                else if ((update.Action & (uint)UpdateItem.ActionFlags.Delete) != 0)
                {
                    actionPool.EnqueueActionLoadRequest(null, new DbUpdateEventArgs(DbUpdateEventType.CpActionDelete, update.ID, EssentialJobInfo.States.JOB_UNKNOWN)); 
                }
            }
        }

        private static void collector_UpdatesJobsEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            CpActionClientPool actionPool = CpActionPoolSingleton.Pool as CpActionClientPool;
            if (fullRefresh)
            {
                actionPool.EnqueueJobEvent(new DbUpdateEventArgs(DbUpdateEventType.RefreshAll, Guid.Empty, EssentialJobInfo.States.JOB_UNKNOWN));
            }
            foreach (var update in updateIDs)
            {
                // Status changes are tested first; an item that is not an UpdateJobStatusItem
                // carries no status and is skipped without a trace.
                if ((update.Action & (uint)UpdateItem.ActionFlags.JobStatusChange) != 0)
                {
                    var updJS = update as UpdateJobStatusItem;
                    if (updJS != null)
                    {
                        CpActionClientPoolTrace.StaticTraceVerbose(updJS.ID, updJS.JobStatus);
                        // The collector's status is converted to the pool's job state before
                        // queuing.
                        actionPool.EnqueueJobEvent(new DbUpdateEventArgs(DbUpdateEventType.JobStatusChanged, updJS.ID, JobStateConverter.Convert(updJS.JobStatus)));
                    }
                }
                else if ((update.Action & (uint)UpdateItem.ActionFlags.Insert) != 0)
                {
                    // Insert is tested only when JobStatusChange is clear, and JobModified and
                    // Delete only after that.
                    actionPool.EnqueueJobEvent(new DbUpdateEventArgs(DbUpdateEventType.NewJob, update.ID, EssentialJobInfo.States.JOB_UNKNOWN));
                }
                else if ((update.Action & (uint)UpdateItem.ActionFlags.JobModified) != 0)
                {
                    actionPool.EnqueueJobEvent(new DbUpdateEventArgs(DbUpdateEventType.JobModified, update.ID, EssentialJobInfo.States.JOB_UNKNOWN));
                }
                else if ((update.Action & (uint)UpdateItem.ActionFlags.Delete) != 0)
                {
                    actionPool.EnqueueJobEvent(new DbUpdateEventArgs(DbUpdateEventType.JobDeleted, update.ID, EssentialJobInfo.States.JOB_UNKNOWN));
                }
                else
                {
                    // Items that match none of the job flags are traced and not queued.
                    CpActionClientPoolTrace.StaticTraceVerbose("Ignored update", update.Action, update.ID);
                }
            }
        }

		public static void Shutdown()
		{
            // Detaching first stops new updates from filling the queues while they drain below.
            if (_updatesCollector != null)
            {
                _updatesCollector.UpdatesJobsEvent -= collector_UpdatesJobsEvent;
                _updatesCollector.UpdatesCpActionsEvent -= updatesCollector_UpdatesCpActionsEvent;
                _updatesCollector = null;
            }


            if (CpActionPoolSingleton.Pool != null && _isActionPoolRunning)
            {
                // Waits at most two seconds for the pool to empty, polling in a tight loop without
                // sleeping; after the timeout the thread is stopped even with work still queued.
                int secondsToWaitForClearingInternalQueues = 2;
                TimeSpan interval = new TimeSpan(0, 0, secondsToWaitForClearingInternalQueues);
                DateTime waitingStart = DateTime.Now;
                while (DateTime.Now - waitingStart < interval)
                {
                    if (CpActionPoolSingleton.Pool.IsEmpty())
                    {
                        break;
                    }
                }

                // The thread is stopped before its handler is removed and the singleton is
                // cleared, so DoRegularWork can't run against a null pool.
                CpActionPoolSingleton.PoolThread.Stop();

                CpActionPoolSingleton.Pool.Attached -= ActiveJobPoolFrontend.Pool_Attached;
                CpActionPoolSingleton.PoolThread.DoRegularWork -= ((CpActionClientPool)CpActionPoolSingleton.Pool).DoRegularWork;
                // Clearing the singleton lets CreateActionPool run again.
                CpActionPoolSingleton.Pool = null;
                _isActionPoolRunning = false;
            }

            if (_printerPool != null)
            {
                _printerPool = null;
            }
		}

        private static IInstalledPrinter GetPrinterById(Guid printerId)
        {
            if (_printerPool == null) 
            {
                throw new InvalidOperationException("Printer pool is not available.");
            }

            // Gives null when the printer is unknown or isn't an installed-printer container.
            var installedContainer = _printerPool.GetPrinter(printerId) as IInstalledPrinterContainer;
            if (installedContainer != null)
            {
                return installedContainer.InstalledPrinter;
            }

            return null;
        }
    }
}
