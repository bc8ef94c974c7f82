using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The database's change notifications. The database raises them for the rows of its
    /// printers, printer statuses, printer calibrations, label templates, jobs, print actions and
    /// info rows when it has changed them, on the writer's thread once its tables are unlocked. The
    /// spot-colour pool changes its own contents as it writes, so no spot-colour notification
    /// comes.
    /// </summary>
    public class UpdatesCollector : IUpdatesCollector, ISpotUpdatesCollector
    {
        public event UpdatesDelegate UpdatesSpotColorEvent;

        public event UpdatesDelegate UpdatesSpotColorDetailEvent;

        public event UpdatesDelegate UpdatesPrinterEvent;

        public event UpdatesDelegate UpdatesPrintStatusEvent;

        public event UpdatesDelegate UpdatesPrinterCaliEvent;

        public event UpdatesDelegate UpdatesLabelTemplateEvent;

        public event UpdatesDelegate UpdatesJobsEvent;

        public event UpdatesDelegate UpdatesCpActionsEvent;

        public event UpdatesDelegate UpdatesInfoDetailsEvent;

        internal void OnPrinter(UpdateItem item)
        {
            Raise(UpdatesPrinterEvent, item);
        }

        internal void OnPrintStatus(UpdateItem item)
        {
            Raise(UpdatesPrintStatusEvent, item);
        }

        internal void OnPrinterCali(UpdateItem item)
        {
            Raise(UpdatesPrinterCaliEvent, item);
        }

        internal void OnLabelTemplate(UpdateItem item)
        {
            Raise(UpdatesLabelTemplateEvent, item);
        }

        internal void OnJob(UpdateItem item)
        {
            Raise(UpdatesJobsEvent, item);
        }

        internal void OnCpAction(UpdateItem item)
        {
            Raise(UpdatesCpActionsEvent, item);
        }

        internal void OnInfoDetails(UpdateItem item)
        {
            Raise(UpdatesInfoDetailsEvent, item);
        }

        private static void Raise(UpdatesDelegate handlers, UpdateItem item)
        {
            if (handlers != null)
                handlers(new[] { item }, false);
        }
    }
}
