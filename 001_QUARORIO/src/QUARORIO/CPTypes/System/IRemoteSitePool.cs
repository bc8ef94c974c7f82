using System;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The registry of remote proofing sites stored in the database.
    /// </summary>
    public interface IRemoteSitePool
    {
        IGMGRemoteSite[] GetAllRemoteSites();

        IGMGRemoteSite GetRemoteSite(Guid id);

        IGMGRemoteSite GetRemoteSiteByName(string name);

        IQuarorioResult UpdateRemoteSitePool(IGMGRemoteSite remoteSite);

        IQuarorioResult RemoveRemoteSite(Guid id);

        IQuarorioResult Refresh();
    }
}
