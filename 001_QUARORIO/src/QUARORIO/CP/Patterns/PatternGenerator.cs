/*
 * Drives pattern generation for the wizard settings held in _data. Callers set the fixed flag,
 * file combinations and optional CMYK colours, then call Generate, then pick one of the readable
 * Examples for GetData or GetXml. Generate feeds every non-empty combination to a PatternOne
 * builder and finishes the pattern with the wizard colours as examples. It then hands the tidied
 * pattern to PatternWiz3, whose Patterns become _examples keyed by their readable form. GetData
 * returns null and GetXml an empty string until a Generate call has succeeded.
 */
using CPTools.Patterns;
using QUARORIO.CP;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Pool;
using System;
using System.Collections.Generic;

namespace QUARORIO.CP.Patterns
{
    public class PatternGenerator : IPatternGenerator
    {
        private const string c_customExp = "-custom-";

        #region Private fields

        private PatternWiz3 _wizard;

        #endregion

        #region Public properties

        public string Pattern { get { return _pattern; } }

        public List<string> Examples
        {
            // Returns a fresh list of the readable keys, empty before Generate, so callers cannot
            // change _examples through it.
            get { if (_examples == null) { return new List<string>(); } return new List<string>(_examples.Keys); }
        }

        #endregion

        #region Private fields

        private string _pattern;
        private Dictionary<string, string> _examples;
        private PatternData _data = new PatternData();

        #endregion

        #region IPattern Members


        public Guid ID
        {
            get { return _data.ID; }
            set { _data.ID = value; }
        }

        public string Description
        {
            get { return _data.Description; }
            set { _data.Description = value; }
        }

        public List<List<string>> FileCombinations
        {
            get { return _data.Wizard.FileCombinations; }
        }

        public void AddCombination(List<string> files)
        {
            _data.Wizard.FileCombinations.Add(files);
        }


        public bool UseFixedLength
        {
            get { return _data.Wizard.Fixed; }
            set { _data.Wizard.Fixed = value; }
        }

        /// <summary>
        /// Marks the colours as custom and fills ColorsIndex with the CMYK marker once per colour,
        /// keeping the two lists the same length.
        /// </summary>
        public void AddCmykColorStrings(List<string> colorStrings)
        {
            _data.Wizard.CustomColor = true;

            _data.Wizard.Colors = colorStrings;
            _data.Wizard.ColorsIndex.Clear();

            foreach (var item in _data.Wizard.Colors)
            {
                _data.Wizard.ColorsIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
            }
        }

        public IQuarorioResult Generate()
        {
            PatternBase generator = new PatternOne();

            // The builder is new, so SetFixed cannot be refused here; UseFixedLength has to be set
            // before Generate to take effect.
            generator.SetFixed(_data.Wizard.Fixed);

            bool foundFiles = false;

            foreach (var item in _data.Wizard.FileCombinations)
            {
                if (item.Count != 0)
                {
                    if (!generator.AddFileSet(item))
                    {
                        return QuarorioResultFactory.GetCustomError("Generate failed for combination containing " + item[0]);
                        
                    }
                    foundFiles = true;
                }


            }

            if (!foundFiles)
            {
                return QuarorioResultFactory.GetCustomError("Generate failed: Combination not found");
            }


            List<string> description;
            // Colors and ColorsIndex go in as the examples: custom colours are used as given,
            // otherwise FinishPattern may fill them from the file sets.
            if (!generator.FinishPattern(out description, _data.Wizard.Colors, _data.Wizard.ColorsIndex))
            {
                return QuarorioResultFactory.GetCustomError("Generate failed");
                
            }

            // Added after FinishPattern, so this default entry takes no part in building the
            // pattern but is seen by PatternWiz3 and the XML methods.
            if (!_data.Wizard.CustomColor)
            {
                _data.Wizard.Colors.Add("*|*");
                _data.Wizard.ColorsIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_DEFAULT);
            }

            string tmpPattern = generator.GetPattern();

            _wizard = new PatternWiz3(_data.Wizard, tmpPattern, description, false, _data.Wizard.CustomColor, _data.Wizard.Fixed);

            if (!_wizard.FillOne(string.Empty))
            {
                return QuarorioResultFactory.GetCustomError("Calculating exampels failed");
            }

            _pattern = tmpPattern;

            _examples = new Dictionary<string, string>();
            // Entries equal to c_customExp are skipped; when two patterns give the same readable
            // text, only the first is kept.
            foreach (string pattern in _wizard.Patterns)
            {
                if (pattern == c_customExp) continue;
                string readablePattern = _wizard.RewriteReadableColorPattern
                    (_data.Wizard.Colors, _data.Wizard.ColorsIndex, pattern);

                if (!_examples.ContainsKey(readablePattern))
                {
                    _examples.Add(readablePattern, pattern);
                }
            }

            return QuarorioResultFactory.GetSuccess();  
        }

        public string GetXml(string selectedExample)
        {
            PatternData data = GetData(selectedExample);
            if (data == null)
                return string.Empty;

            return SerialisableData
                <PatternData>.GetXml(data);
        }

        public PatternData GetData(string selectedExample)
        {
            if (_examples == null)
            {
                return null;
            }

            if (!_examples.ContainsKey(selectedExample) || _wizard == null)
            {
                return null;
            }

            int count;

            // Title is set to the raw pattern behind the chosen readable example before the XML is
            // built, and the returned object is _data itself.
            _data.Wizard.Title = _examples[selectedExample];
            string result = _wizard.GetTitleXML(_data, out count);
            _wizard.GetColorXML(_data, result, count, _data.Wizard.Colors, _data.Wizard.ColorsIndex);


            return _data;
        }

        #endregion
    }
}
