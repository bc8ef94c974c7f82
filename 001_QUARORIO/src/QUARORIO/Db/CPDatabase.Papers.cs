/*
 * Manages paper types, paper sizes and the paper instances that join a type to a size, all under
 * _lock with a save after each change. Removing a type or a size also removes the instances that
 * use it. Queries from a type or a printer type to sizes or papers follow the instance and
 * assignment tables. Type and size updates insert or replace by ID. Type and size removals, and
 * the type update, check the whole batch first and change nothing if one entry fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.Db
{
    /// <summary>
    /// The paper tables: paper types and paper sizes by ID, and paper instances (a type in a
    /// size) by ID. Rows are stored and handed out as copies, as a database server would. The
    /// standard sizes the paper pool offers by default ship with the database.
    /// </summary>
    public partial class CPDatabase
    {
        private readonly Dictionary<Guid, PaperTypeClass> _paperTypes = new Dictionary<Guid, PaperTypeClass>();

        /// <summary>
        /// Roll sizes give only a width (height 0), while sheet sizes give both. The constructor
        /// clears these rows when a database file exists, so they remain only when there is no
        /// file.
        /// </summary>
        private readonly Dictionary<Guid, PaperSizeSettings> _paperSizes = new PaperSizeSettings[]
        {
            new PaperSizeSettings(new Guid("3effbda1-801d-4f2e-85b4-ee35f44ccda6"), "Roll 17 inch", true, 17, 0, UnitPool.InchID),
            new PaperSizeSettings(new Guid("0c1074c4-0d9e-47d0-8347-17e0fe08f03d"), "Roll 24 inch", true, 24, 0, UnitPool.InchID),
            new PaperSizeSettings(new Guid("8be72161-88db-401f-a191-7c3fcafd57cb"), "Roll 36 inch", true, 36, 0, UnitPool.InchID),
            new PaperSizeSettings(new Guid("0b7cd8d8-4dde-48ff-9d52-1a43865280c4"), "Roll 44 inch", true, 44, 0, UnitPool.InchID),
            new PaperSizeSettings(new Guid("3289a264-a66c-42a9-b08b-5f256bda97fc"), "Roll 64 inch", true, 64, 0, UnitPool.InchID),
            new PaperSizeSettings(new Guid("B795E561-F7C5-407F-9E7E-01ED9E323F41"), "A4", false, 21, 29.7, UnitPool.CentimetreID),
            new PaperSizeSettings(new Guid("2FFF659B-8E90-49ED-9494-D880310D912B"), "A3", false, 29.7, 42, UnitPool.CentimetreID),
        }.ToDictionary(s => s.ID);

        private readonly Dictionary<Guid, Paper> _papers = new Dictionary<Guid, Paper>();

        /// <summary>
        /// Copied field by field, with a new Aliases list so the caller's list and the stored one
        /// stay apart; Sizes is not copied.
        /// </summary>
        private static PaperTypeClass Copy(PaperTypeClass paperType)
        {
            PaperTypeClass copy = new PaperTypeClass();
            copy.ID = paperType.ID;
            copy.Creator = paperType.Creator;
            copy.OrgPaperName = paperType.OrgPaperName;
            copy.NewPaperName = paperType.NewPaperName;
            copy.ActivationStatus = paperType.ActivationStatus;
            copy.Aliases = new List<string>(paperType.Aliases);
            copy.ReadOnly = paperType.ReadOnly;
            copy.Priority = paperType.Priority;
            copy.InstallationVersion = paperType.InstallationVersion;
            copy.AccountName = paperType.AccountName;
            return copy;
        }

        private static PaperSizeSettings Copy(PaperSizeSettings size)
        {
            // A null size passes through as null, which GetPaperSizeById relies on to return null
            // for an unknown ID.
            return size == null ? null : new PaperSizeSettings(size.ID, size.Name, size.Roll, size.Width, size.Height, size.Unit);
        }

        private static ICollection<PaperSizeSettings> CopySizes(IEnumerable<PaperSizeSettings> sizes, bool sortByName)
        {
            // Sorting is by name, ignoring case in the current culture; unsorted results follow
            // dictionary order.
            if (sortByName)
                sizes = sizes.OrderBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase);
            return sizes.Select(Copy).ToList();
        }

        public ICollection<PaperTypeClass> GetPaperTypes()
        {
            lock (_lock)
            {
                return _paperTypes.Values.Select(Copy).ToList();
            }
        }

        public ICollection<PaperSizeSettings> GetPaperSizes(bool sortByName)
        {
            lock (_lock)
            {
                return CopySizes(_paperSizes.Values, sortByName);
            }
        }

        public ICollection<PaperSizeSettings> GetPaperSizesForType(Guid paperType, bool sortByName)
        {
            lock (_lock)
            {
                // Only sizes that have a paper instance of this type are returned, e.g. papers (T,
                // A4) and (T, A3) give A4 and A3, and any size without an instance for T is left
                // out.
                HashSet<Guid> sizeIds = new HashSet<Guid>(_papers.Values.Where(p => p.TypeID == paperType).Select(p => p.SizeID));
                return CopySizes(_paperSizes.Values.Where(s => sizeIds.Contains(s.ID)), sortByName);
            }
        }

        public PaperSizeSettings GetPaperSizeById(Guid id)
        {
            lock (_lock)
            {
                PaperSizeSettings size;
                _paperSizes.TryGetValue(id, out size);
                return Copy(size);
            }
        }

        public ICollection<Paper> GetPapers()
        {
            lock (_lock)
            {
                return _papers.Values.ToList();
            }
        }

        public ICollection<Paper> GetPapersForOutputType(Guid printerType)
        {
            lock (_lock)
            {
                // Goes from the printer type to its assigned paper types and then to their
                // instances, e.g. a printer type assigned type T returns every paper of T in any
                // size.
                HashSet<Guid> typeIds = new HashSet<Guid>(_printerTypePapers.Values.Where(a => a.PrinterType == printerType).Select(a => a.PaperType));
                return _papers.Values.Where(p => typeIds.Contains(p.TypeID)).ToList();
            }
        }

        public Paper GetPaper(Guid typeId, Guid sizeId)
        {
            lock (_lock)
            {
                // Null when no instance joins the type and size; UpdatePapers keeps at most one
                // instance per pair.
                return _papers.Values.FirstOrDefault(p => p.TypeID == typeId && p.SizeID == sizeId);
            }
        }

        public bool UpdatePaperTypes(ICollection<PaperTypeClass> paperTypes, out string error)
        {
            lock (_lock)
            {
                // First pass: a name already used by a stored type with another ID fails the call
                // before anything is stored, compared ignoring case (e.g. "Glossy" against
                // "glossy"), so the batch goes in whole or not at all.
                foreach (PaperTypeClass paperType in paperTypes)
                {
                    if (_paperTypes.Values.Any(t => t.ID != paperType.ID && string.Equals(t.Name, paperType.Name, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        error = string.Format(Resources.Db_PaperTypeNameInUse, paperType.Name);
                        return false;
                    }
                }
                // The second pass inserts or replaces by ID, storing copies.
                foreach (PaperTypeClass paperType in paperTypes)
                    _paperTypes[paperType.ID] = Copy(paperType);
                error = string.Empty;
                Save();
                return true;
            }
        }

        public bool RemovePaperTypes(ICollection<PaperTypeClass> paperTypes, out string error)
        {
            lock (_lock)
            {
                // Every ID must exist before anything is removed, and the first unknown one is
                // named in the error.
                PaperTypeClass unknown = paperTypes.FirstOrDefault(t => !_paperTypes.ContainsKey(t.ID));
                if (unknown != null)
                {
                    error = string.Format(Resources.Db_PaperTypeNotFound, unknown.ID);
                    return false;
                }
                foreach (PaperTypeClass paperType in paperTypes)
                {
                    _paperTypes.Remove(paperType.ID);
                    // Removing a type also removes every paper instance of that type.
                    RemovePaperRows(p => p.TypeID == paperType.ID);
                }
                error = string.Empty;
                Save();
                return true;
            }
        }

        public bool UpdatePapers(ICollection<Paper> papers, out string error)
        {
            lock (_lock)
            {
                foreach (Paper paper in papers)
                {
                    // When an instance with the same type and size is already stored, it is kept
                    // and the incoming one skipped, whatever its ID; an empty ID gets a fresh
                    // Guid.
                    if (_papers.Values.Any(p => p.TypeID == paper.TypeID && p.SizeID == paper.SizeID))
                        continue;
                    Guid id = paper.ID == Guid.Empty ? Guid.NewGuid() : paper.ID;
                    _papers[id] = new Paper(id, paper.TypeID, paper.SizeID);
                }
                error = string.Empty;
                Save();
                return true;
            }
        }

        public bool RemovePapers(ICollection<Paper> papers, out string error)
        {
            lock (_lock)
            {
                // Removal is by type and size pair, not by ID; pairs with no instance are ignored
                // and the call still returns true.
                foreach (Paper paper in papers)
                    RemovePaperRows(p => p.TypeID == paper.TypeID && p.SizeID == paper.SizeID);
                error = string.Empty;
                Save();
                return true;
            }
        }

        public bool UpdatePaperSizes(ICollection<PaperSizeSettings> sizes, out string error)
        {
            lock (_lock)
            {
                // Inserts or replaces by ID without checking names or the papers that use the
                // size.
                foreach (PaperSizeSettings size in sizes)
                    _paperSizes[size.ID] = Copy(size);
                error = string.Empty;
                Save();
                return true;
            }
        }

        public bool RemovePaperSizes(ICollection<PaperSizeSettings> sizes, out string error)
        {
            lock (_lock)
            {
                // As with paper types, all IDs are checked before anything is removed, and
                // removing a size also removes the instances in that size.
                PaperSizeSettings unknown = sizes.FirstOrDefault(s => !_paperSizes.ContainsKey(s.ID));
                if (unknown != null)
                {
                    error = string.Format(Resources.Db_PaperSizeNotFound, unknown.ID);
                    return false;
                }
                foreach (PaperSizeSettings size in sizes)
                {
                    _paperSizes.Remove(size.ID);
                    RemovePaperRows(p => p.SizeID == size.ID);
                }
                error = string.Empty;
                Save();
                return true;
            }
        }

        private void RemovePaperRows(Func<Paper, bool> match)
        {
            // The matches are copied to a list first, since removing from a Dictionary while
            // enumerating its values throws.
            foreach (Paper paper in _papers.Values.Where(match).ToList())
                _papers.Remove(paper.ID);
        }
    }
}
