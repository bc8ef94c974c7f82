namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The database's change notifications, one event a table: each tells of the rows changed.
    /// </summary>
    public interface IUpdatesCollector
    {
        event UpdatesDelegate UpdatesPrinterEvent;

        event UpdatesDelegate UpdatesPrintStatusEvent;

        event UpdatesDelegate UpdatesPrinterCaliEvent;

        event UpdatesDelegate UpdatesLabelTemplateEvent;

        event UpdatesDelegate UpdatesJobsEvent;

        event UpdatesDelegate UpdatesCpActionsEvent;

        /// <summary>
        /// The info rows (the settings stored in the database) changed.
        /// </summary>
        event UpdatesDelegate UpdatesInfoDetailsEvent;
    }
}
