using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.Activation
{
    /// <summary>
    /// Activates and deactivates the entities of one type.
    /// </summary>
    public interface IActivation
    {
        IQuarorioResult TryActivate(Guid id);

        IQuarorioResult TryActivate(List<Guid> ids, EventHandler<ActivationProgressChangedEventArgs> eventHandler);

        IQuarorioResult TryActivate(IEntity entity);

        /// <summary>
        /// Activates every entity that is in the given state.
        /// </summary>
        IQuarorioResult TryActivate(ActivationStatus fromState);

        /// <summary>
        /// Activates without resolving missing files.
        /// </summary>
        IQuarorioResult ActivatePassive(Guid id);

        void SetActivationState(List<Guid> ids, ActivationStatus status);

        /// <summary>
        /// Sets the activated entities that fail their checks back to NotDownloaded.
        /// </summary>
        void CheckActivation();
    }
}
