using System;
using System.Collections.Generic;

namespace QUARORIO.Db
{
    /// <summary>
    /// A workflow as the database lists it for look-ups: its name, its proof standard and its
    /// printer settings.
    /// </summary>
    public class WorkflowLight
    {
        public string Name { get; set; }

        public Guid ProofStandardID { get; set; }

        public List<WorkflowPrinterSettingsLight> WorkflowPrinterSettingsLight { get; set; }
    }
}
