using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARORIO.CP.CaliContainers.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.Tools.XML;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// A calibration set: its calibration details and the bindings that tie it to printer types
    /// and paper types, each with the hardware and settings XML it was made for. It is stored as
    /// XML, the form SetXml reads and GetXml writes.
    /// </summary>
    public class CaliContainer : IEntity, ICaliContainerBase
    {
        /// <summary>
        /// One printer type and paper type the set is made for. Empty hardware or settings XML
        /// means any.
        /// </summary>
        public class Binding
        {
            public Guid ID { get; set; }

            public Guid PrinterType { get; set; }

            public Guid PaperType { get; set; }

            public string Hardware { get; set; }

            public string Settings { get; set; }

            public bool IsMaster { get; set; }

            public CaliContainer ParentCaliContainer { get; set; }
        }

        private readonly Dictionary<Guid, CaliContainerDetail> _details = new Dictionary<Guid, CaliContainerDetail>();

        private readonly List<Binding> _bindings = new List<Binding>();

        public Guid ID { get; set; }

        public string Name { get; set; }

        public ActivationStatus ActivationStatus { get; set; }

        public bool IsQUARORIOCaliContainer { get; set; }

        /// <summary>
        /// The version of the package the set was installed from; empty when made here.
        /// </summary>
        public string InstallationVersion { get; set; }

        public string AccountName { get; set; }

        public Guid Creator { get; set; }

        /// <summary>
        /// The printer profile of the set; empty for none.
        /// </summary>
        public string PrinterICC { get; set; }

        /// <summary>
        /// The details by their ID; Details is the same list.
        /// </summary>
        public IDictionary<Guid, CaliContainerDetail> DetailList
        {
            get { return _details; }
        }

        public CaliContainerDetail[] Details
        {
            get { return _details.Values.ToArray(); }
        }

        public Binding[] Bindings
        {
            get { return _bindings.ToArray(); }
        }

        public List<Guid> GetSupportedPrinterTypes()
        {
            return _bindings.Select(b => b.PrinterType).Distinct().ToList();
        }

        public List<Guid> GetSupportedPaperTypes()
        {
            return _bindings.Select(b => b.PaperType).Distinct().ToList();
        }

        public bool ContainsPaperType(Guid paperTypeID)
        {
            return _bindings.Exists(b => b.PaperType == paperTypeID);
        }

        public bool ContainsPrinterType(Guid printerTypeID)
        {
            return _bindings.Exists(b => b.PrinterType == printerTypeID);
        }

        /// <summary>
        /// The master binding of the printer type and paper type, else their first binding, else
        /// null.
        /// </summary>
        public Binding GetDefaultBindingNG(Guid printerType, Guid paperType)
        {
            List<Binding> pair = _bindings.FindAll(b => b.PrinterType == printerType && b.PaperType == paperType);
            return pair.Find(b => b.IsMaster) ?? pair.FirstOrDefault();
        }

        /// <summary>
        /// The master binding of the printer type and paper type, or null.
        /// </summary>
        public Binding GetMasterBinding(Guid printerType, Guid paperType)
        {
            return _bindings.Find(b => b.PrinterType == printerType && b.PaperType == paperType && b.IsMaster);
        }

        /// <summary>
        /// The binding of the printer type and paper type made for the hardware XML, or for any
        /// hardware (empty); null when there is none.
        /// </summary>
        public Binding GetBinding(Guid printerType, Guid paperType, string hardware)
        {
            return _bindings.Find(b => b.PrinterType == printerType && b.PaperType == paperType && (string.IsNullOrEmpty(b.Hardware) || b.Hardware == hardware));
        }

        /// <summary>
        /// Reads the first CaliContainer element under the given node.
        /// </summary>
        public void SetXml(XmlNode caliContainersNode)
        {
            XmlNode node = XmlTool.GetXmlNode(caliContainersNode, "CaliContainer");
            ID = new Guid(XmlTool.ReadXmlNode(node, "ID"));
            Name = XmlTool.ReadXmlNode(node, "Name");
            InstallationVersion = XmlTool.ReadXmlNode(node, "InstallationVersion");
            AccountName = XmlTool.ReadXmlNode(node, "AccountName");
            Guid creator;
            Creator = Guid.TryParse(XmlTool.ReadXmlNode(node, "Creator"), out creator) ? creator : Guid.Empty;
            ActivationStatus = (ActivationStatus)Enum.Parse(typeof(ActivationStatus), XmlTool.ReadXmlNode(node, "ActivationStatus"));
            IsQUARORIOCaliContainer = XmlTool.ReadXmlNode(node, "IsQUARORIO") == "true";
            PrinterICC = XmlTool.ReadXmlNode(node, "PrinterICC");

            _details.Clear();
            foreach (XmlNode d in node.SelectNodes("Details/Detail"))
            {
                CaliContainerDetail detail = new CaliContainerDetail { ID = new Guid(XmlTool.ReadXmlNode(d, "ID")), InitialCalibration = XmlTool.ReadXmlNode(d, "InitialCalibration") };
                _details.Add(detail.ID, detail);
                detail.GamutFile = XmlTool.ReadXmlNode(d, "GamutFile");
                detail.ParentCaliContainer = this;
            }

            _bindings.Clear();
            foreach (XmlNode b in node.SelectNodes("Bindings/Binding"))
            {
                _bindings.Add(new Binding
                {
                    ID = new Guid(XmlTool.ReadXmlNode(b, "ID")),
                    PrinterType = new Guid(XmlTool.ReadXmlNode(b, "PrinterType")),
                    PaperType = new Guid(XmlTool.ReadXmlNode(b, "PaperType")),
                    Hardware = XmlTool.ReadXmlNode(b, "Hardware"),
                    Settings = XmlTool.ReadXmlNode(b, "Settings"),
                    IsMaster = XmlTool.ReadXmlNode(b, "IsMaster") == "true",
                    ParentCaliContainer = this,
                });
            }
        }

        /// <summary>
        /// The set as a CaliContainers element holding its one CaliContainer element.
        /// </summary>
        public string GetXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement node = (XmlElement)doc.AppendChild(doc.CreateElement("CaliContainers")).AppendChild(doc.CreateElement("CaliContainer"));
            Add(node, "ID", ID.ToString());
            Add(node, "Name", Name);
            Add(node, "InstallationVersion", InstallationVersion);
            Add(node, "AccountName", AccountName);
            Add(node, "Creator", Creator.ToString());
            Add(node, "ActivationStatus", ActivationStatus.ToString());
            Add(node, "IsQUARORIO", IsQUARORIOCaliContainer ? "true" : "false");
            Add(node, "PrinterICC", PrinterICC);

            XmlElement details = Add(node, "Details", null);
            foreach (CaliContainerDetail detail in Details)
            {
                XmlElement detailNode = Add(details, "Detail", null);
                Add(detailNode, "ID", detail.ID.ToString());
                Add(detailNode, "InitialCalibration", detail.InitialCalibration);
                Add(detailNode, "GamutFile", detail.GamutFile);
            }

            XmlElement bindings = Add(node, "Bindings", null);
            foreach (Binding b in _bindings)
            {
                XmlElement binding = Add(bindings, "Binding", null);
                Add(binding, "ID", b.ID.ToString());
                Add(binding, "PrinterType", b.PrinterType.ToString());
                Add(binding, "PaperType", b.PaperType.ToString());
                Add(binding, "Hardware", b.Hardware);
                Add(binding, "Settings", b.Settings);
                Add(binding, "IsMaster", b.IsMaster ? "true" : "false");
            }

            return doc.OuterXml;
        }

        private static XmlElement Add(XmlElement parent, string name, string text)
        {
            XmlElement child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            if (text != null)
            {
                child.InnerText = text;
            }

            return child;
        }
    }
}
