/*
 * Gives a connection from the default settings, from a simulation or from a given string.
 * TryConnect returns the connection as an out parameter and its outcome as an IQuarorioResult.
 */
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// Creates connections to OpenColor servers.
    /// </summary>
    public interface IOpenColorService
    {
        IOpenColorService CreateFromThis();

        IOpenColorConnection Connect(out string errorMessage);

        IOpenColorConnection SimulateConnect(out string errorMessage);

        IOpenColorConnection Connect(string connection, out string errorMessage);

        IQuarorioResult TryConnect(string connectionStr, out IOpenColorConnection connection);
    }
}
