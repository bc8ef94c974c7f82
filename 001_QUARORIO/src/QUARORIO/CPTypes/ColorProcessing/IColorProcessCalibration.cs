using System;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The calibration a colour process prints with: its calibration set, printer type and paper
    /// type and the printer hardware; a custom process prints with any calibration of the printer.
    /// </summary>
    public interface IColorProcessCalibration
    {
        bool IsCustom { get; }

        string Hardware { get; }

        Guid CaliContainerID { get; }

        Guid PrinterTypeID { get; }

        Guid PaperTypeID { get; }
    }
}
