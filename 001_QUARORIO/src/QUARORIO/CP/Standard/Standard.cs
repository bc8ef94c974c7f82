using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.Standard
{
    /// <summary>
    /// A proof standard and its details, one for each version and calibration set. The helper
    /// lists hold, for each detail, the printer type and paper type pairs that the bindings of its
    /// calibration set name; they are read from the calibration-set pool.
    /// </summary>
    public class Standard
    {
        /// <summary>
        /// Creator of the entities that ship with the product (the ID the paper types use too).
        /// </summary>
        public static readonly Guid QUARORIOCreatorID = new Guid("bdea1e6e-10ca-4e1f-aa27-76d90a6c9a6b");

        private readonly List<StandardDetail> _details = new List<StandardDetail>();

        private readonly Dictionary<Guid, List<KeyValuePair<Guid, Guid>>> _printerPaperTypes = new Dictionary<Guid, List<KeyValuePair<Guid, Guid>>>();

        public Guid ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The version of the package the standard was installed from; empty when made here.
        /// </summary>
        public string InstallationVersion { get; set; }

        public string AccountName { get; set; }

        public Guid Creator { get; set; }

        /// <summary>
        /// The job a job-bound standard belongs to; Guid.Empty for the standards of the library.
        /// </summary>
        public Guid ContextID { get; set; }

        private Dictionary<string, StandardProofControl> _stdProofControl = new Dictionary<string, StandardProofControl>();

        /// <summary>
        /// The proof controls of the standard by their file.
        /// </summary>
        public Dictionary<string, StandardProofControl> StdProofControl
        {
            get { return _stdProofControl; }
        }

        /// <summary>
        /// Adds a detail with a new ID. A detail made by the user is activated at once.
        /// </summary>
        public StandardDetail AddNewDetail(ICaliContainerPool caliContainerPool)
        {
            StandardDetail detail = new StandardDetail { ID = Guid.NewGuid(), ParentStandard = this, ActivationStatus = ActivationStatus.Activated };
            _details.Add(detail);
            RefreshHelperLists(caliContainerPool, new List<Guid> { detail.ID });
            return detail;
        }

        /// <summary>
        /// Takes over name, job and copies of the details of the other standard (only the listed
        /// details unless the list is null). False when that one is null or is another standard.
        /// </summary>
        public bool UpdateFrom(Standard source, ICaliContainerPool caliContainerPool, List<Guid> onlyDetailIds)
        {
            if (source == null || (ID != Guid.Empty && ID != source.ID))
            {
                return false;
            }

            ID = source.ID;
            Name = source.Name;
            InstallationVersion = source.InstallationVersion;
            AccountName = source.AccountName;
            Creator = source.Creator;
            ContextID = source.ContextID;
            _stdProofControl = new Dictionary<string, StandardProofControl>(source._stdProofControl);
            _details.Clear();
            _printerPaperTypes.Clear();
            foreach (StandardDetail detail in source._details.Where(d => onlyDetailIds == null || onlyDetailIds.Contains(d.ID)))
            {
                _details.Add(new StandardDetail(detail, false) { ParentStandard = this });
            }

            RefreshHelperLists(caliContainerPool, null);
            return true;
        }

        /// <summary>
        /// Replaces the detail of the same ID by a copy of the given one, or adds the copy.
        /// </summary>
        public void UpdateDetail(ICaliContainerPool caliContainerPool, StandardDetail detail)
        {
            StandardDetail copy = new StandardDetail(detail, false) { ParentStandard = this };
            int index = _details.FindIndex(d => d.ID == detail.ID);
            if (index < 0)
            {
                _details.Add(copy);
            }
            else
            {
                _details[index] = copy;
            }

            RefreshHelperLists(caliContainerPool, new List<Guid> { detail.ID });
        }

        public bool RemoveDetail(ICaliContainerPool caliContainerPool, Guid detailID)
        {
            _printerPaperTypes.Remove(detailID);
            return _details.RemoveAll(d => d.ID == detailID) > 0;
        }

        /// <summary>
        /// True when a detail is made for the printer type and paper type; Guid.Empty stands for
        /// any, so two empty IDs ask whether there is a detail at all.
        /// </summary>
        public bool HasDetail(Guid printerTypeID, Guid paperTypeID)
        {
            if (printerTypeID == Guid.Empty && paperTypeID == Guid.Empty)
            {
                return _details.Count > 0;
            }

            return _printerPaperTypes.Values.Any(pairs => pairs.Any(p =>
                (printerTypeID == Guid.Empty || p.Key == printerTypeID) && (paperTypeID == Guid.Empty || p.Value == paperTypeID)));
        }

        public StandardDetail[] GetDetails()
        {
            return _details.ToArray();
        }

        public StandardDetail GetDetail(Guid detailID)
        {
            return _details.Find(d => d.ID == detailID);
        }

        /// <summary>
        /// The details made with the calibration set, of the given version unless it is empty.
        /// </summary>
        public StandardDetail[] GetDetailsForCaliContainer(Guid caliContainerID, string version)
        {
            return _details.FindAll(d => d.DefaultCaliContainerID == caliContainerID && (string.IsNullOrEmpty(version) || d.Version == version)).ToArray();
        }

        public bool HasDetailsForCaliContainer(Guid caliContainerID)
        {
            return _details.Exists(d => d.DefaultCaliContainerID == caliContainerID);
        }

        public List<Guid> GetPaperTypesForPrinterType(Guid printerTypeID)
        {
            return _printerPaperTypes.Values.SelectMany(pairs => pairs).Where(p => p.Key == printerTypeID).Select(p => p.Value).Distinct().ToList();
        }

        /// <summary>
        /// Reads again the printer type and paper type pairs of the listed details (all when the
        /// list is null) from the bindings of their calibration sets.
        /// </summary>
        public void RefreshHelperLists(ICaliContainerPool caliContainerPool, List<Guid> detailIds)
        {
            foreach (StandardDetail detail in _details.Where(d => detailIds == null || detailIds.Contains(d.ID)))
            {
                CaliContainer container = caliContainerPool == null || detail.DefaultCaliContainerID == Guid.Empty ? null : caliContainerPool.Get(detail.DefaultCaliContainerID);
                _printerPaperTypes[detail.ID] = container == null ? new List<KeyValuePair<Guid, Guid>>()
                    : container.Bindings.Select(b => new KeyValuePair<Guid, Guid>(b.PrinterType, b.PaperType)).ToList();
            }
        }
    }
}
