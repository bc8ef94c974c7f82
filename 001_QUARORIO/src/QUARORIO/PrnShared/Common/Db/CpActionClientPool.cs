using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.PrnShared.Api.CpAction;
using QUARORIO.PrnShared.LocalPrinterPools;

namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// The client side of the print actions: it asks the print service to print the jobs that
    /// become ready (not those of a printer here without a printer licence), and tracks the print
    /// actions of the printers installed here as the print service runs them. Database changes
    /// are queued by any thread and handled on the pool thread (DoRegularWork).
    /// </summary>
    public class CpActionClientPool : CpActionPoolBase
    {
        private readonly IDbClientServerActions _db;

        private readonly Queue<DbUpdateEventArgs> _jobEvents = new Queue<DbUpdateEventArgs>();

        private readonly Queue<KeyValuePair<EventHandler<NotificationEventArgs>, DbUpdateEventArgs>> _loadRequests = new Queue<KeyValuePair<EventHandler<NotificationEventArgs>, DbUpdateEventArgs>>();

        private readonly Dictionary<Guid, Cp05XmlPrintJob> _actions = new Dictionary<Guid, Cp05XmlPrintJob>();

        public CpActionClientPool(IDbClientServerActions db)
        {
            _db = db;
        }

        /// <summary>
        /// Finds an installed printer by its ID; null when it is not installed here.
        /// </summary>
        public Func<Guid, IInstalledPrinter> GetPrinterByIdCallback { get; set; }

        public void EnqueueJobEvent(DbUpdateEventArgs e)
        {
            lock (_jobEvents)
            {
                _jobEvents.Enqueue(e);
            }
        }

        /// <summary>
        /// Queues the reading of a changed action; loaded, if given, is called with the action read.
        /// </summary>
        public void EnqueueActionLoadRequest(EventHandler<NotificationEventArgs> loaded, DbUpdateEventArgs e)
        {
            lock (_jobEvents)
            {
                _loadRequests.Enqueue(new KeyValuePair<EventHandler<NotificationEventArgs>, DbUpdateEventArgs>(loaded, e));
            }
        }

        public override bool IsEmpty()
        {
            lock (_jobEvents)
            {
                return _jobEvents.Count == 0 && _loadRequests.Count == 0;
            }
        }

        /// <summary>
        /// The tracked print action of the job, or null.
        /// </summary>
        public IcpPrintJob GetTrackedPrintActionByJobId(Guid jobId)
        {
            lock (_actions)
            {
                return _actions.Values.FirstOrDefault(a => a.JobId == jobId);
            }
        }

        /// <summary>
        /// Handles the queued job changes, then the queued action changes (among them those the
        /// job changes caused).
        /// </summary>
        public void DoRegularWork(object sender, EventArgs e)
        {
            DbUpdateEventArgs jobEvent;
            while (TryDequeue(_jobEvents, out jobEvent))
            {
                HandleJobEvent(jobEvent);
            }

            KeyValuePair<EventHandler<NotificationEventArgs>, DbUpdateEventArgs> request;
            while (TryDequeue(_loadRequests, out request))
            {
                HandleLoadRequest(request.Key, request.Value);
            }
        }

        private bool TryDequeue<T>(Queue<T> queue, out T item)
        {
            lock (_jobEvents)
            {
                if (queue.Count == 0)
                {
                    item = default(T);
                    return false;
                }
                item = queue.Dequeue();
                return true;
            }
        }

        private void HandleJobEvent(DbUpdateEventArgs e)
        {
            switch (e.Type)
            {
                case DbUpdateEventType.NewJob:
                    RequestPrintJob(e.ID);
                    break;
                case DbUpdateEventType.JobStatusChanged:
                    if (e.JobState == EssentialJobInfo.States.JOB_READY)
                        RequestPrintJob(e.ID);
                    break;
                case DbUpdateEventType.JobDeleted:
                    lock (_actions)
                    {
                        foreach (Cp05XmlPrintJob action in _actions.Values.Where(a => a.JobId == e.ID).ToList())
                            _actions.Remove(action.ID);
                    }
                    break;
                default:
                    CpActionClientPoolTrace.StaticTraceVerbose("Job event", e.Type, e.ID);
                    break;
            }
        }

        /// <summary>
        /// Asks the print service to print the job, unless its printer is installed here without a
        /// printer licence; that job stays ready.
        /// </summary>
        private void RequestPrintJob(Guid jobId)
        {
            IInstalledPrinter printer = GetPrinterByIdCallback(_db.GetJobPrinterId(jobId));
            if (printer != null && printer.PrinterErrorMessagesString.Contains(Resources.ErrorMsg_PrinterLic))
            {
                CpActionClientPoolTrace.StaticTraceVerbose("No printer licence for the job", jobId, printer.PrinterID);
                return;
            }
            _db.RequestPrintJob(jobId);
        }

        private void HandleLoadRequest(EventHandler<NotificationEventArgs> loaded, DbUpdateEventArgs e)
        {
            if (e.Type == DbUpdateEventType.RefreshAll)
            {
                ClientServerAction[] rows = _db.GetCpActions();
                lock (_actions)
                {
                    foreach (Guid id in _actions.Keys.Where(id => !rows.Any(r => r.ID == id)).ToList())
                        _actions.Remove(id);
                }
                foreach (ClientServerAction row in rows)
                    Load(row, loaded);
                return;
            }

            ClientServerAction action = _db.GetCpAction(e.ID);
            if (e.Type == DbUpdateEventType.CpActionDelete || action == null)
            {
                lock (_actions)
                {
                    _actions.Remove(e.ID);
                }
                return;
            }
            Load(action, loaded);
        }

        /// <summary>
        /// Takes up a new action of a printer installed here, or updates a tracked one.
        /// </summary>
        private void Load(ClientServerAction row, EventHandler<NotificationEventArgs> loaded)
        {
            Cp05XmlPrintJob action;
            lock (_actions)
            {
                _actions.TryGetValue(row.ID, out action);
            }

            if (action == null)
            {
                if (GetPrinterByIdCallback(row.PrinterId) == null)
                {
                    CpActionClientPoolTrace.StaticTraceVerbose("Action of a printer not installed here", row.ID, row.PrinterId);
                    return;
                }
                action = new Cp05XmlPrintJob(row);
                lock (_actions)
                {
                    _actions[row.ID] = action;
                }
                OnAttached(action);
            }
            else
            {
                action.Update(row);
            }

            if (loaded != null)
                loaded(this, new NotificationEventArgs(action));
        }
    }
}
