using System;

namespace QUARORIO.Db
{
    /// <summary>
    /// A row of the label-template table: the label contents as XML (a list of
    /// LabelContentType) and the label designer's file.
    /// </summary>
    public class LabelTemplate
    {
        public Guid Id { get; set; }

        public string LabelTemplateXml { get; set; }

        public string LabelDesignerFilepath { get; set; }
    }
}
