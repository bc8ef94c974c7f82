using System;

namespace QUARORIO.CPTypes
{
    /// <summary>
    /// An entity that is activated and deactivated: a paper type, printer type, calibration set,
    /// standard detail or spot-colour detail.
    /// </summary>
    public interface IEntity
    {
        Guid ID { get; }

        ActivationStatus ActivationStatus { get; }
    }
}
