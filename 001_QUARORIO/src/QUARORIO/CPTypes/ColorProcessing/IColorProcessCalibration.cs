using System;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The calibration a colour process prints with: its calibration set, printer type and paper
    /// type.
    /// </summary>
    public interface IColorProcessCalibration
    {
        Guid CaliContainerID { get; }

        Guid PrinterTypeID { get; }

        Guid PaperTypeID { get; }
    }
}
