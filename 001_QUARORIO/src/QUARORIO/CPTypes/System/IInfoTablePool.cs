using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The database's info rows, settings stored by section (id) and key.
    /// </summary>
    public interface IInfoTablePool
    {
        IQuarorioResult ReadInfo(string id, string key, out string value);

        IQuarorioResult WriteInfo(string id, string key, string value);
    }
}
