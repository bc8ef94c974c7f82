/*
 * Rule-set templates saved through the system's pool are written as XML files under the add-on
 * data folder, and a newly built pool reloads them from there. Saving the same name twice keeps
 * both, the second under a numbered file name. A file whose text is changed outside the pool is no
 * longer loaded.
 */
using System.Collections.Generic;
using System.IO;
using CPTools.Pools.Pools;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.System;
using Xunit;

namespace QUARORIO.Tests
{
    public class RuleSetTemplateTests
    {
        [Fact]
        public void Templates_SavedListedReadBackAndDeleted_AChangedFileIsSkipped()
        {
            using (TestSystem test = new TestSystem())
            {
                IRuleSetTemplatePool pool = test.System.SystemPools.RuleSetTemplatePool;
                string folder = Path.Combine(test.AppData, "ProofControlAddOnData", "RuleTemplates");

                pool.SaveRuleSetTemplate(new RuleSetTemplate { Name = "Coated" });
                pool.SaveRuleSetTemplate(new RuleSetTemplate { Name = "Coated" });
                Assert.Equal(2, pool.GetAllRuleSetTemplates().Count);
                Assert.True(File.Exists(Path.Combine(folder, "Coated_1.xml")));

                pool.DeleteRuleSetTemplate(pool.GetAllRuleSetTemplates()[0]);
                // A new pool instance reads the folder again, so this shows that the delete
                // reached the disk and not only the pool's list.
                List<RuleSetTemplate> loaded = new RuleSetTemplatePool().GetAllRuleSetTemplates();
                Assert.Single(loaded);
                Assert.Equal("Coated", loaded[0].Name);

                string path = Directory.GetFiles(folder)[0];
                File.WriteAllText(path, File.ReadAllText(path).Replace("Coated", "Uncoated"));
                Assert.Empty(new RuleSetTemplatePool().GetAllRuleSetTemplates());
            }
        }
    }
}
