/*
 * Keeps the job table and the client/server actions under _lock, saving after each change and
 * notifying once the lock is released. RequestPrintJob creates the action for a Ready job, and
 * SetCpAction stores later versions of an action by ID. Actions pass through their Copy method on
 * the way in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.Types;
using QUARORIO.CPTypes.System;
using QUARORIO.PrnShared.Api.CpAction;

namespace QUARORIO.Db
{
    /// <summary>
    /// The proof jobs (printer, status and name by job ID) and the client/server actions: the print
    /// actions this server asks the print service for, which the print service updates as it runs
    /// them.
    /// </summary>
    public partial class CPDatabase : IDbJobAccessManaged, IDbClientServerActions
    {
        /// <summary>
        /// Job ID to (printer ID, status, name).
        /// </summary>
        private readonly Dictionary<Guid, Tuple<Guid, PrintStatus, string>> _jobs = new Dictionary<Guid, Tuple<Guid, PrintStatus, string>>();

        private readonly Dictionary<Guid, ClientServerAction> _cpActions = new Dictionary<Guid, ClientServerAction>();

        public List<Guid> GetAllReadyJobIds()
        {
            lock (_lock)
            {
                return _jobs.Where(j => j.Value.Item2 == PrintStatus.Ready).Select(j => j.Key).ToList();
            }
        }

        public bool SetJob(Guid jobId, Guid printerId, PrintStatus status, string name)
        {
            Tuple<Guid, PrintStatus, string> old;
            lock (_lock)
            {
                _jobs.TryGetValue(jobId, out old);
                _jobs[jobId] = Tuple.Create(printerId, status, name);
                Save();
            }
            // The notification depends on what changed: Insert for a new job, a status item when
            // the status differs from the stored one, and JobModified otherwise, e.g. when only
            // the name or printer changed.
            if (old == null)
                _updates.OnJob(new UpdateItem(jobId, UpdateItem.ActionFlags.Insert));
            else if (old.Item2 != status)
                _updates.OnJob(new UpdateJobStatusItem(jobId, status));
            else
                _updates.OnJob(new UpdateItem(jobId, UpdateItem.ActionFlags.JobModified));
            return true;
        }

        public ClientServerAction[] GetCpActions()
        {
            lock (_lock)
            {
                return _cpActions.Values.Select(a => a.Copy()).ToArray();
            }
        }

        public ClientServerAction GetCpAction(Guid id)
        {
            lock (_lock)
            {
                ClientServerAction action;
                return _cpActions.TryGetValue(id, out action) ? action.Copy() : null;
            }
        }

        public bool RequestPrintJob(Guid jobId)
        {
            ClientServerAction action;
            lock (_lock)
            {
                Tuple<Guid, PrintStatus, string> job;
                // A job is requested only if it exists, is Ready and has no action yet in any
                // state; while an action for it stays in the table, a second request returns
                // false.
                if (!_jobs.TryGetValue(jobId, out job) || job.Item2 != PrintStatus.Ready || _cpActions.Values.Any(a => a.JobId == jobId))
                    return false;
                // The new action takes the job's printer and starts Requested, in the WAITING
                // phase, with an empty message.
                action = new ClientServerAction { ID = Guid.NewGuid(), JobId = jobId, PrinterId = job.Item1, State = CpActionState.Requested, Phase = CpResponsePhases.WAITING, PhasenMessage = string.Empty };
                _cpActions.Add(action.ID, action);
                Save();
            }
            _updates.OnCpAction(new UpdateItem(action.ID, UpdateItem.ActionFlags.Insert));
            return true;
        }

        public Guid GetJobPrinterId(Guid jobId)
        {
            lock (_lock)
            {
                Tuple<Guid, PrintStatus, string> job;
                // Guid.Empty stands for an unknown job.
                return _jobs.TryGetValue(jobId, out job) ? job.Item1 : Guid.Empty;
            }
        }

        public bool SetCpAction(ClientServerAction action)
        {
            bool insert;
            lock (_lock)
            {
                // Inserts or replaces by ID, storing the result of Copy rather than the caller's
                // object.
                insert = !_cpActions.ContainsKey(action.ID);
                _cpActions[action.ID] = action.Copy();
                Save();
            }
            _updates.OnCpAction(new UpdateItem(action.ID, insert ? UpdateItem.ActionFlags.Insert : UpdateItem.ActionFlags.Update));
            return true;
        }
    }
}
