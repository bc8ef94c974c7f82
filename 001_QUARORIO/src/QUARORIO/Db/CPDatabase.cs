using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The server's database, its tables held in memory and kept in one file (see
    /// CPDatabase.File.cs): the info rows by section and key, and one table per entity kind in the
    /// partial files beside this one. Every member locks the database while it reads or changes a
    /// table.
    /// </summary>
    public partial class CPDatabase : ICPDatabase, IDbCommon, IDbGUI
    {
        private readonly object _lock = new object();

        private readonly Dictionary<string, string> _info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IDbCommon DBCommon
        {
            get { return this; }
        }

        public IDbGUI DBGUI
        {
            get { return this; }
        }

        private static string InfoKey(string section, string key)
        {
            return section + "\n" + key;
        }

        public bool ReadDbInfo(string section, string key, out string value)
        {
            lock (_lock)
            {
                return _info.TryGetValue(InfoKey(section, key), out value);
            }
        }

        public bool WriteDbInfo(string section, string key, string value)
        {
            lock (_lock)
            {
                _info[InfoKey(section, key)] = value;
                Save();
            }
            _updates.OnInfoDetails(new UpdateItem(Guid.Empty, UpdateItem.ActionFlags.Update));
            return true;
        }
    }
}
