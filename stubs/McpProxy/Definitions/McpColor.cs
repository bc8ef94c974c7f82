// Stand-in for the OpenColor / MCP profile server's client library (QUARORIO.McpProxy), which
// can't be had here: one colour that a server project holds. See McpService.cs.
using System.Drawing;

namespace QUARORIO.McpProxy.Definitions
{
    /// <summary>
    /// One colour of a project: its name, its display colour and its L*a*b* value.
    /// </summary>
    public class McpColor
    {
        public string Name { get; set; }

        public Color Color { get; set; }

        public double[] Lab { get; set; }
    }
}
