using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.Activation;

namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// Fetches the files that entities refer to and that are missing.
    /// </summary>
    public interface IFileLoadService
    {
        /// <summary>
        /// Puts the missing files of the entities in place; false when a file could not be had.
        /// </summary>
        bool ResolveFileReferences(List<IEntity> entities, EventHandler<ActivationProgressChangedEventArgs> progress);
    }
}
