using System;
using System.Collections.Generic;
using QUARORIO.CP.CPCheckSoftProofing;
using QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem;

namespace QUARORIO.CP
{
    /// <summary>
    /// A file-name rule as it is stored: the wizard state it was made from, the "title" property
    /// and one part per channel.
    /// </summary>
    public class PatternData
    {
        private readonly List<PatternPartData> _parts = new List<PatternPartData>();
        private readonly List<PatternProperty> _properties = new List<PatternProperty>();

        public PatternData()
        {
            Wizard = new PatternWizardData();
        }

        public Guid ID { get; set; }

        public string Description { get; set; }

        public PatternWizardData Wizard { get; set; }

        public List<PatternPartData> Parts
        {
            get { return _parts; }
        }

        public List<PatternProperty> Properties
        {
            get { return _properties; }
        }
    }
}
