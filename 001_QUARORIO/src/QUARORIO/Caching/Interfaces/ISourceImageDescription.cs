using System.Collections.Generic;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// What the image file says about its colours.
    /// </summary>
    public interface ISourceImageDescription
    {
        /// <summary>
        /// The CxF definitions of the image's colours, by colour name.
        /// </summary>
        IDictionary<string, string> CxFColorDefinitions { get; }

        /// <summary>
        /// The image's CxF document; empty when it has none.
        /// </summary>
        string cxfData { get; }

        /// <summary>
        /// How the image is processed; null when the image has no definition of its own.
        /// </summary>
        IProcessDefinition ProcessDefinition { get; }
    }
}
