using System.Collections.Generic;
using QUARORIO.CPTypes.Interfaces.ExportImport;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// How an imported entity or detail compares with the installed one. An imported entity is
    /// saved as a whole, so it is never only activated and no part of it is forbidden.
    /// </summary>
    public class QuarorioImportCompareResult : IQuarorioImportCompareResult
    {
        public QuarorioImportCompareResult(bool importPossible, string importMessage)
        {
            ImportPossible = importPossible;
            ImportMessage = importMessage;
            DetailsDifferences = new List<IQuarorioImportCompareResult>();
        }

        public List<IQuarorioImportCompareResult> DetailsDifferences { get; private set; }

        public bool DoImport { get; set; }

        public string ImportMessage { get; private set; }

        public bool ImportPossible { get; private set; }

        public bool ActivatePossible
        {
            get { return false; }
        }

        public bool ImportForbidden
        {
            get { return false; }
        }
    }
}
