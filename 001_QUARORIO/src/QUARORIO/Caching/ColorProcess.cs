using System;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorProcessing;

namespace QUARORIO.Caching
{
    /// <summary>
    /// How an image is proofed: its proof type, its standard and the profile used.
    /// </summary>
    public class ColorProcess : IColorProcess
    {
        public ProofingType ProofType { get; set; }

        public StandardType TypeOfStandardDefinition { get; set; }

        public string StandardName { get; set; }

        public Guid StandardDetailID { get; set; }

        public bool PaperTintSimulation { get; set; }

        public object UsedProfile { get; set; }
    }
}
