namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// The context of an OpenColor update entry: the project it installs.
    /// </summary>
    public class SelectUpdatesDialogItemOpenColorContext
    {
        public OpenColorProject OpenColorProject { get; set; }
    }
}
