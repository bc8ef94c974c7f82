/*
 * Wraps one ClientServerAction row and keeps a Response built from its six progress fields. The
 * pool hands each re-read row to Update, which swaps the row in, rebuilds the Response only if a
 * progress field differs, and raises StateChanged only if State differs.
 */
using System;
using QUARORIO.Db;
using QUARORIO.PrnShared.Api.CpAction;
using QUARORIO.PrnShared.Common.CpAction;

namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// A print action of a cpXML job as the client pool tracks it: it takes each row the print
    /// service writes, and tells of a new state and a new response.
    /// </summary>
    public class Cp05XmlPrintJob : IcpCp05XmlPrintJob
    {
        /// <summary>
        /// Replaced by each Update, so ID, JobId and IsInEndState report the last row handed in,
        /// not the one from construction.
        /// </summary>
        private ClientServerAction _row;

        public Cp05XmlPrintJob(ClientServerAction row)
        {
            _row = row;
            // The Response object is created only here and later refilled through Set, so whoever
            // holds it sees later progress through the same instance.
            Response = new CpActionResponse();
            Response.Set(CreateResponse(row));
        }

        public event EventHandler<StateChangedEventArgs<CpActionState>> StateChanged;

        public Guid ID
        {
            get { return _row.ID; }
        }

        public Guid JobId
        {
            get { return _row.JobId; }
        }

        public CpActionResponse Response { get; private set; }

        public bool IsInEndState()
        {
            // Done, Failed and Cancelled count as final; any other state gives false.
            return _row.State == CpActionState.Done || _row.State == CpActionState.Failed || _row.State == CpActionState.Cancelled;
        }

        /// <summary>
        /// Takes the action's row as read again from the database.
        /// </summary>
        internal void Update(ClientServerAction row)
        {
            ClientServerAction old = _row;
            _row = row;
            // A change in State alone leaves the Response as it is: a row whose State moves to
            // Done with unchanged phase and copy counts raises StateChanged but keeps the old
            // Response.
            if (row.Phase != old.Phase || row.PhasenMessage != old.PhasenMessage || row.PhasenRepetition != old.PhasenRepetition
                || row.PhasenRepetitionsPlanned != old.PhasenRepetitionsPlanned || row.TotalCopies != old.TotalCopies || row.CurrentCopy != old.CurrentCopy)
            {
                Response.Set(CreateResponse(row));
            }
            if (row.State != old.State)
            {
                // Copied to a local so a handler removed on another thread between the null check
                // and the call cannot lead to calling null.
                EventHandler<StateChangedEventArgs<CpActionState>> stateChanged = StateChanged;
                if (stateChanged != null)
                    stateChanged(this, new StateChangedEventArgs<CpActionState>(row.State));
            }
        }

        private static Cp05PrintJobResponse CreateResponse(ClientServerAction row)
        {
            return new Cp05PrintJobResponse
            {
                Phase = row.Phase,
                PhasenMessage = row.PhasenMessage,
                PhasenRepetition = row.PhasenRepetition,
                PhasenRepetitionsPlanned = row.PhasenRepetitionsPlanned,
                TotalCopies = row.TotalCopies,
                CurrentCopy = row.CurrentCopy,
            };
        }
    }
}
