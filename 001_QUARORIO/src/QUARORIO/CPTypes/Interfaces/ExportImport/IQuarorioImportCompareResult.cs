using System.Collections.Generic;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// How an imported entity (or one of its details) compares with the installed one: whether it
    /// can be imported, and why not.
    /// </summary>
    public interface IQuarorioImportCompareResult
    {
        /// <summary>
        /// The results of the entity's details; empty for an entity without details.
        /// </summary>
        List<IQuarorioImportCompareResult> DetailsDifferences { get; }

        bool DoImport { get; set; }

        string ImportMessage { get; }

        bool ImportPossible { get; }

        bool ActivatePossible { get; }

        bool ImportForbidden { get; }
    }
}
