using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.Interfaces.Labels;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A label printed with a job or an image; the job accessor writes it as a Label element.
    /// It is made from a label template, whose contents it shows.
    /// </summary>
    public interface ILabel
    {
        Guid LabelTemplateId { get; set; }

        string LabelDesignerFilePath { get; set; }

        /// <summary>
        /// Shows exactly these contents.
        /// </summary>
        void ActivateLabels(List<LabelContentType> contents);
    }
}
