using System;
using System.Collections.Generic;
using QUARORIO.CP.Standard;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The proof standards of the server, by the members their callers use.
    /// </summary>
    public interface IStandardPool
    {
        QUARORIO.CP.Standard.Standard GetStandard(Guid selStandard);

        StandardDetail GetDetail(Guid id);

        List<StandardDetail> GetDetail();

        /// <summary>
        /// A copy of the detail, from the library or else from the job-bound standards.
        /// </summary>
        StandardDetail GetStandardDetail(Guid standardDetailID);

        bool UpdateStandardDetail(StandardDetail standardDetail, bool updateCalibrations = true);

        /// <summary>
        /// Adds the standard or takes it over into the one of its ID, and saves it.
        /// </summary>
        bool UpdateStandardPool(QUARORIO.CP.Standard.Standard newStandard);
    }
}
