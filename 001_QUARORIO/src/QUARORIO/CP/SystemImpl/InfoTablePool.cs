using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The database's info rows as a pool: reads and writes go to the database, and the result
    /// tells whether the row was found or written.
    /// </summary>
    public class InfoTablePool : IInfoTablePool
    {
        private readonly IDbCommon _db;

        public InfoTablePool(IDbCommon db)
        {
            _db = db;
        }

        public IQuarorioResult ReadInfo(string id, string key, out string value)
        {
            if (_db.ReadDbInfo(id, key, out value))
                return QuarorioResultFactory.GetSuccess();
            return QuarorioResultFactory.GetCustomError(string.Format(Resources.InfoTablePool_NoInfoRow, id, key));
        }

        public IQuarorioResult WriteInfo(string id, string key, string value)
        {
            if (_db.WriteDbInfo(id, key, value))
                return QuarorioResultFactory.GetSuccess();
            return QuarorioResultFactory.GetCustomError(string.Format(Resources.InfoTablePool_WriteFailed, id, key));
        }
    }
}
