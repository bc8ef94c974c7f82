/*
 * Declares how callers reach calibration sets: a pool update and a Reloaded event, storing one
 * set, and lookups by ID, by a printer type, paper type, hardware and settings key, and by
 * activation state.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The calibration sets of the server, by the members their callers use.
    /// </summary>
    public interface ICaliContainerPool
    {
        event EventHandler Reloaded;

        IQuarorioResult UpdateCaliContainerPool();

        IQuarorioResult Set(CaliContainer caliContainer);

        CaliContainer Get(Guid id);

        List<CaliContainer> Get();

        List<CaliContainer> GetCaliContainers(Guid printerType, Guid paperType, string hardware, string settings);

        /// <summary>
        /// Uses the same four-part key as GetCaliContainers, but answers with bindings rather than
        /// whole sets.
        /// </summary>
        CaliContainer.Binding[] GetCaliContainerBindings(Guid printerType, Guid paperType, string hardware, string settings);

        CaliContainer GetCaliContainerDetail(Guid caliContainerDetailID);

        List<CaliContainer> GetActivatedCalisets();

        List<Guid> GetDeactivatedCaliContainerIDs();
    }
}
