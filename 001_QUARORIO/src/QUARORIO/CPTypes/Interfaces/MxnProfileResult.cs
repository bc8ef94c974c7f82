using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.McpProxy;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// The outcome of an OpenColor profile task: an error, or the MXN profile in the task folder
    /// with the date of its project and, for CxF data, one spot-colour calculation for each CxF
    /// object.
    /// </summary>
    public class MxnProfileResult : IMXN
    {
        /// <summary>
        /// A success that names no profile (the checks before a task passed).
        /// </summary>
        public MxnProfileResult()
        {
            SpotData = new List<SpotColorDbCalculateData>();
        }

        public MxnProfileResult(string error)
            : this()
        {
            IsError = true;
            ErrorMessage = error;
        }

        public MxnProfileResult(CPMcpProfileTaskData data, int taskHash, DateTime modificationDate)
            : this(data, taskHash, modificationDate, null)
        {
        }

        /// <summary>
        /// A profile whose spot-colour databases failed with the message, when there is one.
        /// </summary>
        public MxnProfileResult(CPMcpProfileTaskData data, int taskHash, DateTime modificationDate, string message)
            : this()
        {
            ProfilePath = Path.Combine(data.TaskPath, data.GetFileName(taskHash));
            LastChangeDate = modificationDate;
            ErrorMessage = message;
            HasCxFError = !string.IsNullOrEmpty(message);
            HasCxfData = data.cxfData.UseCxf && !string.IsNullOrEmpty(data.cxfData.Data);
            if (!HasCxfData)
            {
                return;
            }

            XDocument cxf = XDocument.Parse(data.cxfData.Data);
            List<XElement> objects = cxf.Descendants().Where(e => e.Name.LocalName == "Object" && e.Attribute("Name") != null).ToList();
            for (int i = 0; i < objects.Count; i++)
            {
                // The spot's own CxF document: the whole document without the other objects.
                XDocument spot = new XDocument(cxf);
                spot.Descendants().Where(e => e.Name.LocalName == "Object" && (string)e.Attribute("Name") != (string)objects[i].Attribute("Name")).Remove();
                string file = taskHash + "_" + i;
                SpotData.Add(new SpotColorDbCalculateData
                {
                    Name = (string)objects[i].Attribute("Name"),
                    CxfData = spot.ToString(),
                    SpotColorXmlFile = file + ".xml",
                    SpotColorDb3File = file + ".db3",
                    Source = new SpotColorDbCalculateData.CxfSource { CxfFile = file + ".cxf" }
                });
            }
        }

        public bool IsError { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// The profile file; null when there is none.
        /// </summary>
        public string ProfilePath { get; private set; }

        public DateTime LastChangeDate { get; private set; }

        public bool HasCxfData { get; private set; }

        public bool HasCxFError { get; set; }

        public List<SpotColorDbCalculateData> SpotData { get; private set; }
    }
}
