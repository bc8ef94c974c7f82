using System.IO;
using QUARORIO.BasicTools;

namespace QUARORIO.Db
{
    /// <summary>
    /// The two entity conversion rule tables. Each is the file of its name in the app-data
    /// folder (e.g. EntityConversionRules.xml), read at every query; without the file the table
    /// is empty.
    /// </summary>
    public partial class CPDatabase
    {
        public bool GetEntityConversionRules(out string xml)
        {
            return ReadRuleTable("EntityConversionRules", out xml);
        }

        public bool GetEntityConversionRelationRules(out string xml)
        {
            return ReadRuleTable("EntityConversionRelationRules", out xml);
        }

        private bool ReadRuleTable(string table, out string xml)
        {
            string path = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), table + ".xml");
            lock (_lock)
            {
                xml = File.Exists(path) ? File.ReadAllText(path) : "<" + table + " />";
                return true;
            }
        }
    }
}
