using System;
using System.IO;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;

namespace CPTools.Pools.Updates
{
    /// <summary>
    /// Base of the update searches, imports and installs: their environment, tracing under the
    /// "Update" category and the folders of the downloaded update data.
    /// </summary>
    [Log("Update")]
    public abstract class FileLoadServiceBase<T> : TraceBase<T>
    {
        protected readonly IFileLoadServiceEnv _env;

        protected FileLoadServiceBase(IFileLoadServiceEnv env)
        {
            _env = env;
        }

        /// <summary>
        /// The folder of all downloaded update data, &lt;app data&gt;/Updates.
        /// </summary>
        protected string GetUpdateFolder()
        {
            return Path.Combine(_env.AppDataPath, SelectUpdatesDialogItem.UpdateDataFolder);
        }

        /// <summary>
        /// The folder of one entry's downloaded data, named by its ID.
        /// </summary>
        protected string GetItemUpdateFolder(Guid id)
        {
            return Path.Combine(GetUpdateFolder(), id.ToString());
        }

        protected void Log(Exception e, string message)
        {
            Trace(e, message);
        }
    }
}
