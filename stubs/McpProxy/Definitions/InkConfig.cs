// Stand-in for the OpenColor / MCP profile server's client library (QUARORIO.McpProxy), which
// can't be had here: the screen of one ink of a raster proof. See McpService.cs.
namespace QUARORIO.McpProxy.Definitions
{
    /// <summary>
    /// The screen angle and frequency of one ink.
    /// </summary>
    public class InkConfig
    {
        public string Name { get; set; }

        public double RasterAngle { get; set; }

        public double RasterValue { get; set; }
    }
}
