using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.Interfaces.Labels;

namespace QUARORIO.Caching
{
    /// <summary>
    /// A label as stored in XML: its template's ID, the designer file and its elements.
    /// </summary>
    [XmlRoot("Label")]
    public class Label : ILabel
    {
        public Label()
        {
            LabelElements = new List<LabelElement>();
        }

        [XmlElement("ID")]
        public Guid LabelTemplateId { get; set; }

        public string LabelDesignerFilePath { get; set; }

        public List<LabelElement> LabelElements { get; set; }

        /// <summary>
        /// Elements of other contents are dropped; those kept keep their settings.
        /// </summary>
        public void ActivateLabels(List<LabelContentType> contents)
        {
            LabelElements.RemoveAll(e => !contents.Contains(e.ContentType));
            foreach (LabelContentType content in contents)
            {
                if (!LabelElements.Exists(e => e.ContentType == content))
                    LabelElements.Add(new LabelElement { ContentType = content });
            }
        }
    }

    /// <summary>
    /// One element of a label: what it shows, and its image if it shows one.
    /// </summary>
    public class LabelElement
    {
        public LabelContentType ContentType { get; set; }

        public string ImagePathName { get; set; }
    }
}
