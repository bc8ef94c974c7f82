/*
 * Declares a task whose start and preview calls return an IQuarorioResult, while finishing returns
 * an MxnProfileResult; Images pairs each image ID with a string.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// One OpenColor profile calculation, started, polled, cancelled and finished by its caller.
    /// </summary>
    public interface ICPMcpProfileTask
    {
        Guid Id { get; }

        string Name { get; }

        Dictionary<Guid, string> Images { get; }

        bool ForPreview { get; }

        /// <summary>
        /// The caller passes in its own message and finished variables, and this method can change
        /// them; the last message comes back separately.
        /// </summary>
        bool GetProfileCreationStatus(ref string message, ref bool isFinshed, out string lastMessage);

        ICPMcpProfileTask CreateNonPreviewTask(string outputGamut, bool useNextGenProfiles);

        IQuarorioResult CreatePreviewProfile();

        IQuarorioResult StartProfileCreation();

        void Cancel();

        MxnProfileResult FinishProfileCreation();
    }
}
