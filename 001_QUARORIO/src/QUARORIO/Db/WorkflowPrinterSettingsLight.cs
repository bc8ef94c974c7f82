namespace QUARORIO.Db
{
    /// <summary>
    /// The printer settings of a workflow as the database lists them: the standard version used.
    /// </summary>
    public class WorkflowPrinterSettingsLight
    {
        public string StandardVersion { get; set; }
    }
}
