using System;
using System.Collections.Generic;
using QUARORIO.CP;
using QUARORIO.CPTypes.QuarorioResult;

namespace CPTools.Patterns
{
    /// <summary>
    /// Works out a file-name rule (job title and channel of each file) from sample sets of
    /// separated file names, and hands the chosen rule out as <see cref="PatternData"/>.
    /// </summary>
    public interface IPatternGenerator
    {
        Guid ID { get; set; }

        string Description { get; set; }

        List<List<string>> FileCombinations { get; }

        void AddCombination(List<string> files);

        bool UseFixedLength { get; set; }

        void AddCmykColorStrings(List<string> colorStrings);

        IQuarorioResult Generate();

        string Pattern { get; }

        List<string> Examples { get; }

        string GetXml(string selectedExample);

        PatternData GetData(string selectedExample);
    }
}
