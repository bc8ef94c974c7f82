// Stand-in for the OpenColor / MCP profile server's client library (QUARORIO.McpProxy), which
// can't be had here: the ink screens sent with a raster proof. See McpService.cs.
using System.Collections.Generic;

namespace QUARORIO.McpProxy.Definitions
{
    /// <summary>
    /// The screens of the inks of a raster proof.
    /// </summary>
    public class InkConfigs
    {
        public List<InkConfig> inkconfig { get; set; }
    }
}
