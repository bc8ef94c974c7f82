using System.Collections.Generic;

namespace QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem
{
    /// <summary>
    /// One channel rule of a file-name rule: the pattern a file name must match and its
    /// properties (e.g. "color").
    /// </summary>
    public class PatternPartData
    {
        private readonly List<PatternProperty> _properties = new List<PatternProperty>();

        public PartChannels Channels { get; set; }

        public PartTypes Type { get; set; }

        public string Pattern { get; set; }

        public List<PatternProperty> Properties
        {
            get { return _properties; }
        }
    }
}
