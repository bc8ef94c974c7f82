// Stand-in for the OpenColor / MCP profile server's client library (QUARORIO.McpProxy), which
// can't be had here: a colour handed on to the program's callers. See McpService.cs.
using System.Drawing;

namespace QUARORIO.McpProxy.Definitions
{
    /// <summary>
    /// A colour's name, display colour and L*a*b* value.
    /// </summary>
    public class McpColorModel
    {
        public string ColorName { get; set; }

        public Color ColorValue { get; set; }

        public double[] Lab { get; set; }
    }
}
