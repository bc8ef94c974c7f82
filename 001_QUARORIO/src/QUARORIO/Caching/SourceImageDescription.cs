using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Caching
{
    /// <summary>
    /// What an image file says about its colours, and how the image is processed.
    /// </summary>
    public class SourceImageDescription : ISourceImageDescription
    {
        public IDictionary<string, string> CxFColorDefinitions { get; } = new Dictionary<string, string>();

        public string cxfData { get; set; } = string.Empty;

        public IProcessDefinition ProcessDefinition { get; set; }
    }
}
