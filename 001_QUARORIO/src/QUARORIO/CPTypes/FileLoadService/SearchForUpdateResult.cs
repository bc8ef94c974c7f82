using System.Collections.Generic;

namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// The update entries a search found, with its outcome and error message.
    /// </summary>
    public class SearchForUpdateResult
    {
        public SearchForUpdateResult()
        {
            ErrorMessage = string.Empty;
            Items = new List<SelectUpdatesDialogItem>();
        }

        public string ErrorMessage { get; set; }

        public ActionResult ActionResult { get; set; }

        public List<SelectUpdatesDialogItem> Items { get; private set; }
    }
}
