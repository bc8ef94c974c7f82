// Stand-in for the OpenColor / MCP profile server's client library (QUARORIO.McpProxy), which
// can't be had here: the CxF colour data of an image sent with a profile task. See McpService.cs.
using System;

namespace QUARORIO.McpProxy.Definitions
{
    /// <summary>
    /// An image's CxF document and whether its inks were imported on the server (as a project
    /// named by the image id).
    /// </summary>
    public class McpCxfData
    {
        public string Data { get; set; }

        public Guid ImageId { get; set; }

        public bool UseCxf { get; set; }

        public bool IsImported { get; set; }
    }
}
