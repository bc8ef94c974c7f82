using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.BasicTypes.States;
using QUARORIO.CPTypes.System;
using QUARORIO.PrnShared.Api.CpAction;

namespace QUARORIO.Db
{
    /// <summary>
    /// The proof jobs (printer and status by job ID) and the client/server actions: the print
    /// actions this server asks the print service for, which the print service updates as it runs
    /// them.
    /// </summary>
    public partial class CPDatabase : IDbJobAccessManaged, IDbClientServerActions
    {
        private readonly Dictionary<Guid, Tuple<Guid, JobStatus>> _jobs = new Dictionary<Guid, Tuple<Guid, JobStatus>>();

        private readonly Dictionary<Guid, ClientServerAction> _cpActions = new Dictionary<Guid, ClientServerAction>();

        public List<Guid> GetAllReadyJobIds()
        {
            lock (_lock)
            {
                return _jobs.Where(j => j.Value.Item2 == JobStatus.Ready).Select(j => j.Key).ToList();
            }
        }

        public bool SetJob(Guid jobId, Guid printerId, JobStatus status)
        {
            Tuple<Guid, JobStatus> old;
            lock (_lock)
            {
                _jobs.TryGetValue(jobId, out old);
                _jobs[jobId] = Tuple.Create(printerId, status);
            }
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
                Tuple<Guid, JobStatus> job;
                if (!_jobs.TryGetValue(jobId, out job) || job.Item2 != JobStatus.Ready || _cpActions.Values.Any(a => a.JobId == jobId))
                    return false;
                action = new ClientServerAction { ID = Guid.NewGuid(), JobId = jobId, PrinterId = job.Item1, State = CpActionState.Requested, Phase = CpResponsePhases.WAITING, PhasenMessage = string.Empty };
                _cpActions.Add(action.ID, action);
            }
            _updates.OnCpAction(new UpdateItem(action.ID, UpdateItem.ActionFlags.Insert));
            return true;
        }

        public bool SetCpAction(ClientServerAction action)
        {
            lock (_lock)
            {
                if (!_cpActions.ContainsKey(action.ID))
                    return false;
                _cpActions[action.ID] = action.Copy();
            }
            _updates.OnCpAction(new UpdateItem(action.ID, UpdateItem.ActionFlags.Update));
            return true;
        }
    }
}
