// Stand-in for the OpenColor / MCP profile server's client library (QUARORIO.McpProxy), which
// can't be had here: the colours of a project as the server lists them. See McpService.cs.
using System.Collections.Generic;

namespace QUARORIO.McpProxy.Definitions
{
    /// <summary>
    /// The colours of a project, by how the server matches them.
    /// </summary>
    public class McpColors
    {
        public List<McpColor> ColorsExactMatch { get; } = new List<McpColor>();

        public List<McpColor> ColorsAlternative { get; } = new List<McpColor>();

        public List<McpColor> ColorsRasterFallback { get; } = new List<McpColor>();

        public bool IsEmpty
        {
            get { return ColorsExactMatch.Count == 0 && ColorsAlternative.Count == 0 && ColorsRasterFallback.Count == 0; }
        }
    }
}
