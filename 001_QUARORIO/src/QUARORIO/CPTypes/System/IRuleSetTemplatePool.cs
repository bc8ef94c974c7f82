using System.Collections.Generic;
using QUARORIO.CP.Standard;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The rule set templates for Standard proofing, one file each in the app-data folder.
    /// </summary>
    public interface IRuleSetTemplatePool
    {
        List<RuleSetTemplate> GetAllRuleSetTemplates();

        void SaveRuleSetTemplate(RuleSetTemplate newRuleSetTemplate);

        void UpdateRuleSetTemplate(RuleSetTemplate updatedRuleSetTemplate);

        void DeleteRuleSetTemplate(RuleSetTemplate ruleSetTemplate);
    }
}
