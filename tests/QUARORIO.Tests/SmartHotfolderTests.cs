/*
 * Checks how a smart-hotfolder rule set turns an image file name into a stored standard name or a
 * profile path. Rules are tried in priority order, and the first one whose image pattern and proof
 * pattern both resolve to something that exists wins. Applier stores the wanted library standards
 * and builds the applier over the same database. Rule and Apply keep the cases short. The applier
 * also reports the rule it used and the resolved image and proof values, which the first test
 * checks directly.
 */
using System;
using System.IO;
using QUARORIO.CP;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.SmartHotfolder;
using Xunit;

namespace QUARORIO.Tests
{
    public class SmartHotfolderTests
    {
        /// <summary>
        /// Builds one rule row; the priority, not the insertion order, decides which rule is tried
        /// first.
        /// </summary>
        private static SmartHotfolderRuleDetailsEntity Rule(int priority, SmartHotfolderRuleSearchMatchImage image, string imageValue,
            SmartHotfolderRuleSearchMatchProof proof, string proofValue)
        {
            return new SmartHotfolderRuleDetailsEntity { Priority = priority, ImageRuleType = image, ImageRuleValue = imageValue, ProofRuleType = proof, ProofRuleValue = proofValue };
        }

        /// <summary>
        /// The system's database with these library standards, each with an activated detail.
        /// </summary>
        private static SmartHotfolderRuleSetApplier Applier(TestSystem test, params string[] standards)
        {
            foreach (string name in standards)
            {
                Standard std = new Standard { ID = Guid.NewGuid(), Name = name };
                std.AddNewDetail(null);
                Assert.True(test.System.SystemDB.DBGUI.SetStandard(std));
            }
            // The standards were written through DBGUI; the applier reads the same database
            // through DBCommon, so it finds them without a reload.
            return new SmartHotfolderRuleSetApplier(test.System.SystemDB.DBCommon);
        }

        /// <summary>
        /// Drops the resolved image and proof values and returns only the match.
        /// </summary>
        private static string Apply(ISmartHotfolderRuleSetApplier applier, SmartHotfolderRuleEntity ruleset, string hf, string image, out SmartHotfolderRuleDetailsEntity used)
        {
            string match, imageValue, proofValue;
            applier.ApplyRules(ruleset, hf, Path.Combine(hf, image), out match, out used, out imageValue, out proofValue);
            return match;
        }

        [Fact]
        public void ApplyRules_TakesTheStandardOrProfileOfTheFirstMatchingRule_WithWildcards()
        {
            using (TestSystem test = new TestSystem())
            {
                // Priority 1 fits the name "Coated_iso" but asks for a "Fogra" standard that is
                // not stored. Priority 3 would also give "PSO Coated", but priority 2 comes first
                // and wins.
                ISmartHotfolderRuleSetApplier applier = Applier(test, "PSO Coated", "ISO Coated", "ISO Uncoated");
                string hf = Path.Combine(test.AppData, "hf");
                SmartHotfolderRuleEntity ruleset = new SmartHotfolderRuleEntity { SearchType = SmartHotfolderRuleSearchType.Standards };
                ruleset.RuleMappingDetails.Add(Rule(3, SmartHotfolderRuleSearchMatchImage.mustBeginWith, "Coa", SmartHotfolderRuleSearchMatchProof.beginsWith, "PSO"));
                ruleset.RuleMappingDetails.Add(Rule(1, SmartHotfolderRuleSearchMatchImage.mustBeginWith, "Coated", SmartHotfolderRuleSearchMatchProof.mustBe, "Fogra"));
                ruleset.RuleMappingDetails.Add(Rule(2, SmartHotfolderRuleSearchMatchImage.mustEndWith, "*_iso", SmartHotfolderRuleSearchMatchProof.mustBe, "ISO *"));
                ruleset.RuleMappingDetails.Add(Rule(4, SmartHotfolderRuleSearchMatchImage.mustBeginWith, "X?", SmartHotfolderRuleSearchMatchProof.endsWith, "?ncoated"));
                SmartHotfolderRuleDetailsEntity used;

                string match, imageValue, proofValue;
                // Under priority 2, "*_iso" takes "Coated" for the star from the name without its
                // extension. The proof pattern "ISO *" then becomes "ISO Coated", which the next
                // asserts show as the image and proof values.
                applier.ApplyRules(ruleset, hf, Path.Combine(hf, "Coated_iso.tif"), out match, out used, out imageValue, out proofValue);
                Assert.Equal("ISO Coated", match);
                Assert.Equal(2, used.Priority);
                Assert.Equal("Coated_iso", imageValue);
                Assert.Equal("ISO Coated", proofValue);

                // "X?" binds "U", so "?ncoated" becomes "Uncoated" and ends the stored "ISO
                // Uncoated".
                Assert.Equal("ISO Uncoated", Apply(applier, ruleset, hf, "XU.tif", out used));
                Assert.Equal(4, used.Priority);
                // For "X1" the proof pattern becomes "1ncoated", which ends no stored name. Match
                // and both values come back empty, and used is a blank detail rather than null.
                applier.ApplyRules(ruleset, hf, Path.Combine(hf, "X1.tif"), out match, out used, out imageValue, out proofValue);
                Assert.Equal(string.Empty, match + imageValue + proofValue);
                Assert.Null(used.ProofRuleValue);

                // For a profile search the proof pattern is matched against files in the folder.
                // Only the .icc file may be returned, not the .txt file with the same base name.
                string profiles = Path.GetDirectoryName(test.WriteFile(Path.Combine("profiles", "Coated.icc"), "icc"));
                test.WriteFile(Path.Combine("profiles", "Coated.txt"), "text");
                ruleset = new SmartHotfolderRuleEntity { SearchType = SmartHotfolderRuleSearchType.Profiles, Folder = profiles };
                ruleset.RuleMappingDetails.Add(Rule(1, SmartHotfolderRuleSearchMatchImage.mustEndWith, "*_iso", SmartHotfolderRuleSearchMatchProof.endsWith, "*"));
                Assert.Equal(Path.Combine(profiles, "Coated.icc"), Apply(applier, ruleset, hf, "Coated_iso.tif", out used));
            }
        }

        [Fact]
        public void ApplyRules_AnEmptyStarRemovesEveryStar_AndAQuestionMarkWithNoValueFailsOnlyItsRule()
        {
            using (TestSystem test = new TestSystem())
            {
                ISmartHotfolderRuleSetApplier applier = Applier(test, "ISO Coated", "PSO Coated");
                string hf = Path.Combine(test.AppData, "hf");
                SmartHotfolderRuleEntity ruleset = new SmartHotfolderRuleEntity { SearchType = SmartHotfolderRuleSearchType.Standards };
                // For "ISO.tif" the star binds nothing. Every star in "*ISO Coated*" then drops
                // out, leaving "ISO Coated".
                ruleset.RuleMappingDetails.Add(Rule(1, SmartHotfolderRuleSearchMatchImage.mustBeginWith, "ISO*", SmartHotfolderRuleSearchMatchProof.mustBe, "*ISO Coated*"));
                ruleset.RuleMappingDetails.Add(Rule(2, SmartHotfolderRuleSearchMatchImage.mustBeginWith, "AB?", SmartHotfolderRuleSearchMatchProof.mustBe, "ISO ??"));
                ruleset.RuleMappingDetails.Add(Rule(3, SmartHotfolderRuleSearchMatchImage.mustBeginWith, "AB", SmartHotfolderRuleSearchMatchProof.mustBe, "PSO Coated"));
                SmartHotfolderRuleDetailsEntity used;

                // Rule 2 gives no stored standard for "AB1", so the applier goes on to rule 3
                // instead of giving up.
                Assert.Equal("ISO Coated", Apply(applier, ruleset, hf, "ISO.tif", out used));
                Assert.Equal("PSO Coated", Apply(applier, ruleset, hf, "AB1.tif", out used));
                Assert.Equal(3, used.Priority);
            }
        }
    }
}
