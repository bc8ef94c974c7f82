using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.SpotColors;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.SpotColors
{
    /// <summary>
    /// A spot colour of the library, or of one job when ContextID names it, with its details, one
    /// for each calibration set it is made for. It is stored as XML, the form GetXML writes and
    /// SetXML reads.
    /// </summary>
    public class SpotColor
    {
        /// <summary>
        /// Creator of the spot colours that ship with the product.
        /// </summary>
        public static readonly Guid QUARORIOCreatorID = QUARORIO.CP.Standard.Standard.QUARORIOCreatorID;

        private readonly List<SpotColorDetail> _details = new List<SpotColorDetail>();

        public Guid ID { get; set; }

        public string Name { get; set; }

        public Guid ContextID { get; set; }

        /// <summary>
        /// The version of the package the spot colour was installed from; empty when made here.
        /// </summary>
        public string InstallationVersion { get; set; }

        public string AccountName { get; set; }

        public Guid Creator { get; set; }

        /// <summary>
        /// Adds a detail with a new ID. A detail made by the user is activated at once.
        /// </summary>
        public SpotColorDetail AddNewDetail(ICaliContainerPool caliContainerPool)
        {
            SpotColorDetail detail = new SpotColorDetail { ID = Guid.NewGuid(), ParentSpotColor = this, ActivationStatus = ActivationStatus.Activated };
            _details.Add(detail);
            detail.GetCaliContainerCollection(caliContainerPool);
            return detail;
        }

        /// <summary>
        /// Takes over everything of the other spot colour; false when it is another one.
        /// </summary>
        public bool UpdateFrom(SpotColor source, ICaliContainerPool caliContainerPool)
        {
            return source != null && source.ID == ID && SetXML(source.GetXML(Guid.Empty), caliContainerPool);
        }

        /// <summary>
        /// Replaces the detail of the same ID by a copy of the given one, or adds the copy.
        /// </summary>
        public void UpdateDetail(SpotColorDetail detail, ICaliContainerPool caliContainerPool)
        {
            SpotColorDetail copy = new SpotColorDetail(detail) { ParentSpotColor = this };
            int index = _details.FindIndex(d => d.ID == detail.ID);
            if (index < 0)
            {
                _details.Add(copy);
            }
            else
            {
                _details[index] = copy;
            }

            copy.GetCaliContainerCollection(caliContainerPool);
        }

        public bool RemoveDetail(Guid detailID, ICaliContainerPool caliContainerPool)
        {
            return _details.RemoveAll(d => d.ID == detailID) > 0;
        }

        public bool HasDetail()
        {
            return _details.Count > 0;
        }

        public SpotColorDetail[] GetDetails()
        {
            return _details.ToArray();
        }

        public SpotColorDetail GetDetail(Guid detailID)
        {
            return _details.Find(d => d.ID == detailID);
        }

        public SpotColorDetail GetFirstDetail()
        {
            return _details.FirstOrDefault();
        }

        public SpotColorDetail[] GetDetailsForCaliContainer(Guid caliContainerID)
        {
            return _details.FindAll(d => d.CaliContainerID == caliContainerID).ToArray();
        }

        /// <summary>
        /// Reads again the calibration sets of the details from the pool.
        /// </summary>
        public void RefreshHelperLists(ICaliContainerPool caliContainerPool)
        {
            _details.ForEach(d => d.GetCaliContainerCollection(caliContainerPool));
        }

        /// <summary>
        /// The spot colour with all its details, or only with the one given.
        /// </summary>
        public string GetXML(Guid detailID)
        {
            return new XElement("SpotColor",
                new XElement("ID", ID),
                new XElement("Name", Name),
                new XElement("ContextID", ContextID),
                new XElement("InstallationVersion", InstallationVersion),
                new XElement("AccountName", AccountName),
                new XElement("Creator", Creator),
                new XElement("Details", _details.Where(d => detailID == Guid.Empty || d.ID == detailID).Select(d => new XElement("Detail",
                    new XElement("ID", d.ID),
                    new XElement("Creator", d.Creator),
                    new XElement("ActivationStatus", d.ActivationStatus),
                    new XElement("CaliContainerID", d.CaliContainerID),
                    new XElement("Version", d.Version),
                    new XElement("SpotSetType", d.SpotSetType),
                    new XElement("InputPath", d.InputPath),
                    new XElement("InstallationVersion", d.InstallationVersion),
                    new XElement("AccountName", d.AccountName))))).ToString();
        }

        /// <summary>
        /// Takes everything from the XML; false when it cannot be read.
        /// </summary>
        public bool SetXML(string xml, ICaliContainerPool caliContainerPool)
        {
            try
            {
                XElement spotColor = XElement.Parse(xml);
                List<SpotColorDetail> details = spotColor.Element("Details").Elements("Detail").Select(d => new SpotColorDetail
                {
                    ID = (Guid)d.Element("ID"),
                    Creator = (Guid)d.Element("Creator"),
                    ActivationStatus = (ActivationStatus)Enum.Parse(typeof(ActivationStatus), (string)d.Element("ActivationStatus")),
                    CaliContainerID = (Guid)d.Element("CaliContainerID"),
                    Version = (string)d.Element("Version"),
                    SpotSetType = d.Element("SpotSetType") == null ? default(SpotDbType) : (SpotDbType)Enum.Parse(typeof(SpotDbType), (string)d.Element("SpotSetType")),
                    InputPath = (string)d.Element("InputPath"),
                    InstallationVersion = (string)d.Element("InstallationVersion"),
                    AccountName = (string)d.Element("AccountName"),
                    ParentSpotColor = this,
                }).ToList();
                ID = (Guid)spotColor.Element("ID");
                Name = (string)spotColor.Element("Name");
                ContextID = (Guid)spotColor.Element("ContextID");
                InstallationVersion = (string)spotColor.Element("InstallationVersion");
                AccountName = (string)spotColor.Element("AccountName");
                Creator = (Guid?)spotColor.Element("Creator") ?? Guid.Empty;
                _details.Clear();
                _details.AddRange(details);
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is ArgumentException || ex is NullReferenceException)
            {
                return false;
            }

            RefreshHelperLists(caliContainerPool);
            return true;
        }
    }
}
