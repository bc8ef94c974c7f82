using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CPTypes.Activation
{
    /// <summary>
    /// Activation of every entity type (paper types, printer types, calibration sets, standard
    /// details, spot-colour details), and the consistency checks of the last three.
    /// </summary>
    public interface IEntityActivation
    {
        ISpotColorActivation SpotActivation { get; }

        IStandardActivation StandardActivation { get; }

        ICalibrationActivation CalibrationActivation { get; }

        IQuarorioResult ActivatePassive<T>(Guid id) where T : IEntity;

        IQuarorioResult Activate<T>(Guid id) where T : IEntity;

        IQuarorioResult Activate<T>(List<Guid> ids, EventHandler<ActivationProgressChangedEventArgs> eventHandler) where T : IEntity;

        void Deactivate<T>(List<Guid> ids) where T : IEntity;

        void SetNotDownloaded<T>(List<Guid> ids) where T : IEntity;

        void SetActivationState<T>(List<Guid> ids, ActivationStatus state) where T : IEntity;

        IQuarorioResult ActivateNotDownloaded<T>() where T : IEntity;

        void CheckActivation<T>() where T : IEntity;

        IQuarorioResult Activate(IEntity entity);
    }
}
