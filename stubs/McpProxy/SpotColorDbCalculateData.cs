// Stand-in for the client library of the OpenColor / MCP profile server (QUARORIO.McpProxy),
// which can't be had here: the description of one CxF spot colour whose spot-colour database the
// server calculates. See McpService.cs.
namespace QUARORIO.McpProxy
{
    /// <summary>
    /// One CxF spot colour: its name, its CxF document and the files of its calculation.
    /// </summary>
    public class SpotColorDbCalculateData
    {
        public string Name { get; set; }

        public string CxfData { get; set; }

        public string SpotColorXmlFile { get; set; }

        public string SpotColorDb3File { get; set; }

        public CxfSource Source { get; set; }

        /// <summary>
        /// Where the CxF document of the colour is read from.
        /// </summary>
        public class CxfSource
        {
            public string CxfFile { get; set; }
        }
    }
}
