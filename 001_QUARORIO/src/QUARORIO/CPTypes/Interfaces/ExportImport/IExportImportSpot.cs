using System.Collections.Generic;
using QUARORIO.CP.SpotColors;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// The export/import of spot colours with their details (.spot).
    /// </summary>
    public interface IExportImportSpot : IExportImportTask
    {
        List<SpotColor> SpotColors { get; }
    }
}
