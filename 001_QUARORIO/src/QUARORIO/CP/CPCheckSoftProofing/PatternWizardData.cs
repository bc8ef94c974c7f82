using System.Collections.Generic;
using QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem;

namespace QUARORIO.CP.CPCheckSoftProofing
{
    /// <summary>
    /// The pattern wizard's state: the sample sets, fixed-length mode, the colour list
    /// ("Label|text") with its type indices (0 other, 1 CMYK, 2 Pantone, 3 HKS), the chosen title
    /// and the colour zone of a fixed-length name.
    /// </summary>
    public class PatternWizardData
    {
        private readonly List<List<string>> _fileCombinations = new List<List<string>>();
        private readonly List<int> _colorsIndex = new List<int>();

        public PatternWizardData()
        {
            Colors = new List<string>();
        }

        public List<List<string>> FileCombinations
        {
            get { return _fileCombinations; }
        }

        public bool Fixed { get; set; }

        public bool CustomColor { get; set; }

        public List<string> Colors { get; set; }

        public List<int> ColorsIndex
        {
            get { return _colorsIndex; }
        }

        public string Title { get; set; }

        public bool ColorsChk { get; set; }

        public int Position { get; set; }

        public int Length { get; set; }

        public PartTypes Type { get; }
    }
}
