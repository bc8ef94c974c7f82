using System.Collections.Generic;

namespace QUARORIO.CPTypes.SmartHotfolder
{
    /// <summary>
    /// A smart hot-folder rule set: its rules, whether they choose standards or profiles, and
    /// the folder the profiles are taken from.
    /// </summary>
    public class SmartHotfolderRuleEntity
    {
        public SmartHotfolderRuleEntity()
        {
            RuleMappingDetails = new List<SmartHotfolderRuleDetailsEntity>();
        }

        public List<SmartHotfolderRuleDetailsEntity> RuleMappingDetails { get; set; }

        public SmartHotfolderRuleSearchType SearchType { get; set; }

        public string Folder { get; set; }
    }
}
