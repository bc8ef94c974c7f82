/*
 * Holds proof standards as private copies by ID, and a plain list of workflows. Reads and
 * SetStandard go through Copy, which builds a new Standard filled by UpdateFrom, so callers and
 * the table do not share the outer object. The detail methods instead change the stored standards
 * in place. Table access runs under _lock, and each change calls Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.Standard;

namespace QUARORIO.Db
{
    /// <summary>
    /// The proof-standard table (a copy of each standard with its details, by ID) and the
    /// workflow list. Each read gives copies, as a database does. The printer calibrations that
    /// SetStandardDetail may update are no table of this database.
    /// </summary>
    public partial class CPDatabase
    {
        private readonly Dictionary<Guid, QUARORIO.CP.Standard.Standard> _standards = new Dictionary<Guid, QUARORIO.CP.Standard.Standard>();

        /// <summary>
        /// Workflows are kept in the order they were added, with no key, so adding the same
        /// workflow twice keeps both.
        /// </summary>
        private readonly List<WorkflowLight> _workflows = new List<WorkflowLight>();

        public QUARORIO.CP.Standard.Standard[] GetStandards()
        {
            lock (_lock)
            {
                return _standards.Values.Select(Copy).ToArray();
            }
        }

        public Dictionary<Guid, string> GetStandardNamesForJobCreation()
        {
            lock (_lock)
            {
                Dictionary<Guid, string> names = new Dictionary<Guid, string>();
                // Only standards with an empty ContextID and at least one activated detail are
                // offered, ordered by name.
                foreach (QUARORIO.CP.Standard.Standard standard in _standards.Values.Where(s => s.ContextID == Guid.Empty
                    && s.GetDetails().Any(d => d.ActivationStatus == QUARORIO.CPTypes.ActivationStatus.Activated)).OrderBy(s => s.Name))
                {
                    // Add throws on a repeated key, but the IDs here are the table's own keys, so
                    // each comes only once.
                    names.Add(standard.ID, standard.Name);
                }

                return names;
            }
        }

        public bool SetStandard(QUARORIO.CP.Standard.Standard standard)
        {
            lock (_lock)
            {
                // A copy is stored, so later edits to the caller's standard reach the table only
                // through another SetStandard.
                _standards[standard.ID] = Copy(standard);
                Save();
                return true;
            }
        }

        public bool RemoveStandardWithNoDetails()
        {
            lock (_lock)
            {
                // ToList collects the IDs first, because removing from a Dictionary while
                // enumerating it would throw.
                foreach (Guid id in _standards.Where(s => s.Value.GetDetails().Length == 0).Select(s => s.Key).ToList())
                {
                    _standards.Remove(id);
                }

                Save();
                return true;
            }
        }

        public bool SetStandardDetail(StandardDetail standardDetail, bool updateCalibrations)
        {
            lock (_lock)
            {
                QUARORIO.CP.Standard.Standard stored;
                // Refused with false when the detail has no parent or the parent is not stored.
                if (standardDetail.ParentStandard == null || !_standards.TryGetValue(standardDetail.ParentStandard.ID, out stored))
                {
                    return false;
                }

                // Changes the stored standard itself; copies handed out earlier do not see the
                // change.
                stored.UpdateDetail(null, standardDetail);
                Save();
                return true;
            }
        }

        public bool RemoveStandardDetailWithoutValidation(Guid standardDetailID)
        {
            lock (_lock)
            {
                // Count, not Any, so RemoveDetail runs on every standard and the detail is removed
                // wherever it appears. The result is true if any standard held it, and Save runs
                // either way.
                bool removed = _standards.Values.Count(s => s.RemoveDetail(null, standardDetailID)) > 0;
                Save();
                return removed;
            }
        }

        public bool RemoveStandardDetail(Guid standardDetailID, out string message)
        {
            message = string.Empty;
            // Wraps RemoveStandardDetailWithoutValidation, turning a false result into a message
            // that names the detail ID.
            if (!RemoveStandardDetailWithoutValidation(standardDetailID))
            {
                message = "No standard detail " + standardDetailID;
                return false;
            }

            return true;
        }

        public List<WorkflowLight> GetWorkflowDefsOptimized()
        {
            lock (_lock)
            {
                // Returns a new list, so the caller can change it without touching _workflows. The
                // WorkflowLight objects themselves are shared.
                return new List<WorkflowLight>(_workflows);
            }
        }

        /// <summary>
        /// Adds a workflow to the list.
        /// </summary>
        public void AddWorkflowDef(WorkflowLight workflow)
        {
            lock (_lock)
            {
                _workflows.Add(workflow);
                Save();
            }
        }

        private static QUARORIO.CP.Standard.Standard Copy(QUARORIO.CP.Standard.Standard standard)
        {
            QUARORIO.CP.Standard.Standard copy = new QUARORIO.CP.Standard.Standard();
            copy.UpdateFrom(standard, null, null);
            return copy;
        }
    }
}
