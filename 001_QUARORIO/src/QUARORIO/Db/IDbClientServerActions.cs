using System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The client/server action table, shared with the print service. Each read gives new
    /// objects.
    /// </summary>
    public interface IDbClientServerActions
    {
        ClientServerAction[] GetCpActions();

        /// <summary>
        /// The action of that ID, or null.
        /// </summary>
        ClientServerAction GetCpAction(Guid id);

        /// <summary>
        /// Asks the print service to print the job on its printer: inserts a requested print
        /// action, unless the job has one already or is unknown.
        /// </summary>
        bool RequestPrintJob(Guid jobId);

        /// <summary>
        /// The printer of the job; empty when the job is unknown.
        /// </summary>
        Guid GetJobPrinterId(Guid jobId);

        /// <summary>
        /// Writes an action, a new one or its state and progress, as the print service does while it
        /// runs it.
        /// </summary>
        bool SetCpAction(ClientServerAction action);
    }
}
