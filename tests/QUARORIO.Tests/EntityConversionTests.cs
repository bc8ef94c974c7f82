/*
 * Checks that the entity conversion pool reads its rules and relation rules from two XML files in
 * the test folder, finds them by source ID, and repeats a load that failed on the next read. The
 * files are written with WriteFile before the queries that read them.
 */
using System;
using System.Linq;
using QUARORIO.CPTypes.Interfaces.ConversionRules;
using Xunit;

namespace QUARORIO.Tests
{
    public class EntityConversionTests
    {
        /// <summary>
        /// idAndSource is read in pairs of ID then SourceID, so an odd count throws
        /// IndexOutOfRangeException at i + 1. For example, Rules("T", "E", a, b) gives
        /// "&lt;T&gt;&lt;E&gt;&lt;ID&gt;a&lt;/ID&gt;&lt;SourceID&gt;b&lt;/SourceID&gt;&lt;/E&gt;&lt;/T&gt;".
        /// </summary>
        private static string Rules(string table, string element, params Guid[] idAndSource)
        {
            string rules = string.Empty;
            for (int i = 0; i < idAndSource.Length; i += 2)
                rules += "<" + element + "><ID>" + idAndSource[i] + "</ID><SourceID>" + idAndSource[i + 1] + "</SourceID></" + element + ">";
            return "<" + table + ">" + rules + "</" + table + ">";
        }

        [Fact]
        public void Rules_LoadedFromTheDatabaseAndFoundBySource()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid source = Guid.NewGuid(), rule = Guid.NewGuid(), related = Guid.NewGuid();
                test.WriteFile("EntityConversionRules.xml", Rules("EntityConversionRules", "EntityConversionRule", rule, source, Guid.NewGuid(), Guid.NewGuid()));
                test.WriteFile("EntityConversionRelationRules.xml", Rules("EntityConversionRelationRules", "EntityConversionRelationRule", related, source));
                IEntityConversionPool pool = test.System.SystemPools.EntityConversionPool;

                // The plain rule comes before the relation rule in the result. The second plain
                // rule, which has another source, is left out.
                Assert.Equal(new[] { rule, related }, pool.GetConversionsForSourceId(source).Select(c => c.Id));
                // The count of three spans both files: two rules and one relation rule.
                Assert.Equal(3, pool.GetAllConversionRules().Count);
                Assert.Contains("Entity conversion rules: 3", test.System.Describe());
            }
        }

        [Fact]
        public void Refresh_AFailedLoadIsRepeatedOnTheNextRead()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityConversionPool pool = test.System.SystemPools.EntityConversionPool;
                test.WriteFile("EntityConversionRules.xml", Rules("EntityConversionRules", "EntityConversionRule", Guid.NewGuid(), Guid.NewGuid()));
                Assert.Single(pool.GetEntityConversionRules());

                // The unclosed root element makes the refreshed load fail. The file is then
                // rewritten as valid XML before the next read, which loads its two rules.
                test.WriteFile("EntityConversionRules.xml", "<EntityConversionRules>");
                pool.Refresh();
                test.WriteFile("EntityConversionRules.xml", Rules("EntityConversionRules", "EntityConversionRule", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid()));
                Assert.Equal(2, pool.GetEntityConversionRules().Count);
            }
        }
    }
}
