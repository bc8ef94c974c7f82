using System.Collections.Generic;
using System.Xml;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// The export/import of proof standards with their details (.standard).
    /// </summary>
    public interface IExportImportStandard : IExportImportTask
    {
        List<QUARORIO.CP.Standard.Standard> Standards { get; }

        /// <summary>
        /// The first detail of the imported standards, as StandardDetail.SetXml reads it.
        /// </summary>
        XmlDocument ResourceXml { get; }
    }
}
