using System.Collections.Generic;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The system object: creates the database and the pools in the order their dependencies
    /// need, and hands them to the code under the names it reads.
    /// </summary>
    public class CPSystem : ICPSystem
    {
        public ICPDatabase SystemDB { get; private set; }

        public void Start()
        {
            SystemDB = new CPDatabase();
        }

        /// <summary>
        /// One line for each part the system loaded.
        /// </summary>
        public List<string> Describe()
        {
            List<string> lines = new List<string>();
            lines.Add("Database: in memory");
            return lines;
        }

        public void Shutdown()
        {
        }
    }
}
