using System;
using QUARORIO.CPTypes.ColorProcessing;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// How an image is proofed: its proof type, its standard and the profile used.
    /// </summary>
    public interface IColorProcess
    {
        ProofingType ProofType { get; }

        StandardType TypeOfStandardDefinition { get; }

        string StandardName { get; }

        Guid StandardDetailID { get; }

        bool PaperTintSimulation { get; }

        /// <summary>
        /// The profile the image is proofed with; an IMXN when OpenColor made it.
        /// </summary>
        object UsedProfile { get; set; }
    }
}
