using QUARORIO.Db;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The server's database, by the parts its callers use.
    /// </summary>
    public interface ICPDatabase
    {
        IDbCommon DBCommon { get; }

        IDbGUI DBGUI { get; }

        IDbEntities Entities { get; }
    }
}
