using System;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorProcessing;

namespace QUARORIO.Caching
{
    /// <summary>
    /// How an image is proofed: its proof type, its standard and the profile used, and the
    /// calibration it prints with.
    /// </summary>
    public class ColorProcess : IColorProcess, IColorProcessCalibration
    {
        public ProofingType ProofType { get; set; }

        public StandardType TypeOfStandardDefinition { get; set; }

        public string StandardName { get; set; }

        public Guid StandardDetailID { get; set; }

        public bool PaperTintSimulation { get; set; }

        public object UsedProfile { get; set; }

        public bool IsCustom { get; set; }

        public string Hardware { get; set; }

        public Guid CaliContainerID { get; set; }

        public Guid PrinterTypeID { get; set; }

        public Guid PaperTypeID { get; set; }
    }
}
