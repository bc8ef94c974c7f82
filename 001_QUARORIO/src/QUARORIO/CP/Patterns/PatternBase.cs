/*
 * Derives a single wildcard pattern from several file sets and keeps it as text in m_patternDesc.
 * AddFileSet checks each list of files as a PatternFileSet and chains it behind m_sets.
 * FinishPattern walks that chain, turns each set's element lists into a pattern string with
 * MakePatternString, and merges it into the stored one with AddPattern. AddPattern in turn merges
 * bracket sections through MakeIntersecString and colon sections through GetStringUnion.
 * GetPattern tidies the stored text for output. SetFixed has to be called before the first set is
 * added, and any failing AddFileSet resets the whole object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARORIO.CP.Patterns
{
    /// <summary>
    /// Its only virtual member is CheckSpecialString, so a derived class can change which elements
    /// MakePatternString writes as colon sections.
    /// </summary>
    public class PatternBase
    {

        // protected members

        protected PatternFileSet m_sets;
        /// <summary>
        /// Number of file sets added successfully since the last Clear; FinishPattern needs it
        /// positive and SetFixed needs it zero.
        /// </summary>
        protected int m_count;
        /// <summary>
        /// Fixed-length mode, passed to every PatternFileSet and to the PatternUtils intersection
        /// helpers; in MakeIntersecString it selects the position-by-position comparison of the
        /// first section.
        /// </summary>
        protected bool m_fixed;
        /// <summary>
        /// Merged pattern text. Its tokens are '*' for any run, '?' for one character, a
        /// '&lt;...&gt;' section whose alternatives are separated by '|', and a ':...:' section
        /// written for elements accepted by CheckSpecialString; AddPattern rejects any other
        /// character in it. Empty means nothing has been merged yet.
        /// </summary>
        protected string m_patternDesc;

        #region Special strings for derived classes

        /// <summary>
        /// Called by MakePatternString for each non-colour element that has no '*' alternative;
        /// returning true makes the element appear verbatim between colons. parts are its '|'
        /// alternatives, fixe the fixed flag, count and pos the element count and index, and
        /// examples the list FinishPattern handed to AddPattern.
        /// </summary>
        protected virtual bool CheckSpecialString(List<string> parts, bool fixe,
            int count, int pos, List<string> examples, List<int> examplesIndex)
        {
            // default pattern class doesn't has special strings
            return false;
        }
        #endregion

        #region Class construct/destruct

        public PatternBase()
        {
        }

        /// <summary>
        /// The finalizer only drops references through Clear; no unmanaged resources are held here.
        /// </summary>
        ~PatternBase()
        {
            Clear();
        }

        /// <summary>
        /// Resets to the state of a new object, dropping the whole set chain, the count, the fixed
        /// flag and the merged pattern; AddFileSet calls it on any failure.
        /// </summary>
        public void Clear()
        {
            m_patternDesc = string.Empty;
            m_sets = null;
            m_count = 0;
            m_fixed = false;
        }

        #endregion

        #region Property gets/sets/takes

        /// <summary>
        /// The fixed flag is frozen once a set exists: with a positive count or a chain present the
        /// call changes nothing and returns false, since the sets already built received the old
        /// value through SetFiles.
        /// </summary>
        public bool SetFixed(bool fixe)
        {
            if (m_count > 0 || m_sets != null)
            {
                return false;
            }

            m_fixed = fixe;
            return true;
        }

        #endregion

        #region General public interface

        /// <summary>
        /// Builds a PatternFileSet from one combination of files; SetFiles with the current fixed
        /// flag and FinishSet must both succeed before the set is chained. Any failure, including a
        /// refused append to an existing chain, calls Clear, so all earlier sets are lost as well
        /// and the caller has to start again.
        /// </summary>
        public bool AddFileSet(List<string> files)
        {
            PatternFileSet tmpSet = new PatternFileSet();
            if (tmpSet == null)
            {
                Clear();
                return false;
            }

            bool result = false;

            if (tmpSet.SetFiles(files, m_fixed))
            {
                if (tmpSet.FinishSet())
                {
                    result = true;
                }
            }

            if (result)
            {
                // The first good set becomes the head; later ones are passed to the head's
                // AddFileSet, which can still refuse them.
                if (m_sets != null)
                {
                    if (!m_sets.AddFileSet(tmpSet))
                    {
                        result = false;
                    }
                }
                else
                {
                    m_sets = tmpSet;
                }
            }

            if (!result)
            {
                tmpSet = null;
                Clear();
                return false;
            }

            tmpSet = null;
            // Counted only after the set is in the chain, so m_count equals the number of chained
            // sets.
            m_count++;
            return true;
        }

        /// <summary>
        /// Merges the patterns of every chained set into m_patternDesc, starting from empty text.
        /// desc ends up holding the description returned by the last set in the chain. examples and
        /// examplesIndex are parallel lists: when the caller passes some, they go to AddPattern
        /// unchanged; when the list is empty, each set collects into its own fresh lists and only
        /// new entries are copied back. Returns false without sets, on any failed merge, or when
        /// the merged text is empty.
        /// </summary>
        public bool FinishPattern(out List<string> desc,
            List<string> examples, List<int> examplesIndex)
        {
            desc = new List<string>();
            m_patternDesc = string.Empty;

            if (m_sets == null || m_count <= 0)
            {
                return false;
            }

            PatternFileSet tmpSets = m_sets;

            List<string> tmpPattern = new List<string>();
            List<bool> tmpPatternIndex = new List<bool>();
            List<string> tmpExamples = new List<string>();
            List<int> tmpExamplesIndex = new List<int>();

            string tmpExample;

            // Taken once before the loop, so examples copied back from the first set do not switch
            // later sets to the direct path; each later set still sees empty temporary lists.
            int ExampleCount = examples.Count;

            for (; tmpSets != null; tmpSets = tmpSets.GetNext())
            {

                // Each set overwrites tmpPattern, tmpPatternIndex and desc; tmpPatternIndex marks
                // which elements are colours and is read by MakePatternString.
                tmpSets.GetPattern(out tmpPattern, out tmpPatternIndex, out desc);

                if (ExampleCount > 0)
                {
                    // Caller-supplied examples are passed straight through, so CheckSpecialString
                    // sees a non-empty list for every set.
                    if (!AddPattern(tmpPattern, tmpPatternIndex, examples, examplesIndex))
                    {
                        return false;
                    }
                    continue;
                }

                if (!AddPattern(tmpPattern, tmpPatternIndex, tmpExamples, tmpExamplesIndex))
                {
                    return false;
                }

                int n = tmpExamples.Count;
                if (n > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        tmpExample = tmpExamples[i];
                        int tmpExampleIndex = tmpExamplesIndex[i];

                        // A negative FindNoCase result is treated as absent, so an example
                        // produced by several sets is added once, keeping the index from the first
                        // set that produced it.
                        if (PatternUtils.FindNoCase(examples, tmpExample, 0) < 0)
                        {
                            examples.Add(tmpExample);
                            if (examples.Count - 1 < 0)
                            {
                                return false;
                            }
                            examplesIndex.Add(tmpExampleIndex);
                        }
                    }
                }
                // Cleared so that the next set's CheckSpecialString call and collection start from
                // empty lists.
                tmpExamples.Clear();
                tmpExamplesIndex.Clear();
            }

            if (string.IsNullOrEmpty(m_patternDesc))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a display form of m_patternDesc, or an empty string when it is empty or
        /// malformed. A first pass copies text outside brackets, keeps '&lt;*&gt;' only for the
        /// first section (later ones become a bare '*'), drops the brackets around sections made
        /// only of '?', and drops empty '&lt;&gt;'. A second pass collapses runs of '*' outside
        /// brackets into one and rejects a nested '&lt;' or a stray '&gt;'. Example:
        /// '&lt;*&gt;**&lt;??&gt;ab&lt;c?&gt;' becomes '&lt;*&gt;**??ab&lt;c?&gt;' after the first
        /// pass and '&lt;*&gt;*??ab&lt;c?&gt;' after the second.
        /// </summary>
        public string GetPattern()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(m_patternDesc))
            {
                return result;
            }

            string resultCopy = string.Empty;
            string str;
            int pos;
            int posClose;
            int n;
            string copy = string.Empty;
            bool first = true;
            copy = m_patternDesc;
            // Each round copies the text before the next '<', handles one section, and continues
            // on the rest after its '>'.
            pos = copy.IndexOf(@"<");

            while (pos >= 0)
            {

                resultCopy += copy.Substring(0, pos);

                posClose = copy.IndexOf(@">");
                // posClose is the first '>' in the remaining text; if it lies before the '<', the
                // text is malformed and the result is empty.
                if (posClose <= pos)
                {
                    return result;
                }

                str = copy.Substring(pos + 1, posClose - pos - 1);
                copy = copy.Substring(posClose + 1);

                int i;

                // A '*' section keeps its brackets only as the very first section; elsewhere it
                // merges with neighbouring stars in the second pass.
                if (PatternUtils.CompareNoCase(str, "*") == 0)
                {
                    if (first)
                    {
                        resultCopy += @"<";
                    }

                    resultCopy += "*";

                    if (first)
                    {
                        resultCopy += @">";
                    }
                }
                else if (!string.IsNullOrEmpty(str))
                {
                    n = str.Length;
                    if (n <= 0)
                    {
                        return result;
                    }

                    // Stops at the first character that is not '?'; i equal to n means the section
                    // is all '?', a fixed-width gap that needs no brackets.
                    for (i = 0; i < n; i++)
                    {
                        if (str[i] == '*')
                        {
                            break;
                        }
                        else if (str[i] != '?')
                        {
                            break;
                        }
                    }

                    // Sections containing any other character, such as literal text or '|', keep
                    // their brackets.
                    if (i < n)
                    {
                        resultCopy += @"<";
                    }

                    resultCopy += str;

                    if (i < n)
                    {
                        resultCopy += @">";
                    }
                }

                pos = copy.IndexOf(@"<");
                // Cleared after the first section of any kind, so only a leading '<*>' keeps its
                // brackets.
                first = false;

            }

            // Text after the last section is copied unchanged.
            if (!string.IsNullOrEmpty(copy))
            {
                resultCopy += copy;
            }

            if (string.IsNullOrEmpty(resultCopy))
            {
                return result;
            }
            copy = resultCopy;
            resultCopy = string.Empty;

            n = copy.Length;
            if (n <= 0)
            {
                return result;
            }

            // bStarOrOpen is true right after a '*' written outside brackets; any other character,
            // '<' or '>' resets it, so only adjacent stars merge. _open tracks whether the scan is
            // inside a bracket, where stars are always copied.
            bool bStarOrOpen = false;
            bool _open = false;

            for (pos = 0; pos < n; pos++)
            {

                char sym = copy[pos];

                if (sym == '*')
                {
                    if (!_open)
                    {
                        if (!bStarOrOpen)
                        {
                            resultCopy += "*";
                            bStarOrOpen = true;
                        }
                    }
                    else
                    {
                        resultCopy += "*";
                    }
                }
                else if (sym == '<')
                {
                    // A '<' while already inside a bracket, or a '>' outside one, makes the whole
                    // result empty.
                    if (_open)
                    {
                        return result;
                    }
                    _open = true;
                    resultCopy += "<";
                    bStarOrOpen = false;
                }
                else if (sym == '>')
                {
                    if (!_open)
                    {
                        return result;
                    }
                    _open = false;
                    resultCopy += ">";
                    bStarOrOpen = false;
                }
                else
                {
                    resultCopy += sym.ToString();
                    bStarOrOpen = false;
                }

            }

            return resultCopy;
        }

        #endregion

        // protected methods

        protected bool AddPattern(List<string> pattern, List<bool> patternIndex,
            List<string> examples, List<int>examplesIndex)
        {
            // Turns one set's elements into a pattern with MakePatternString and merges it into
            // m_patternDesc. The first pattern is stored as is. Later ones are walked alongside
            // the stored text token by token: pos1 moves over the stored text, pos2 over the new
            // one. The result keeps what both share and writes '*' where they differ in a way that
            // '?' cannot express; _star prevents two stars in a row. Any unexpected token pair
            // returns false and leaves m_patternDesc unchanged.
            if (pattern.Count <= 0)
            {
                return false;
            }

            // An empty string from MakePatternString means the set's elements could not be
            // expressed and the merge fails.
            string tmpPattern = MakePatternString(pattern, patternIndex,
                examples, examplesIndex);

            if (string.IsNullOrEmpty(tmpPattern))
            {
                return false;
            }

            if (string.IsNullOrEmpty(m_patternDesc))
            {
                m_patternDesc = tmpPattern;
                return true;
            }

            string resultPattern = string.Empty;
            int m1 = m_patternDesc.Length;
            int m2 = tmpPattern.Length;

            if (m1 <= 0 || m2 <= 0)
            {
                return false;
            }

            int pos1 = 0;
            int pos2 = 0;
            char sym1 = '\0';
            char sym2 = '\0';
            bool _star = false;
            int n;
            string storedSegment;
            string newSegment;
            string target;

            // tFirst stays true until the first bracket pair has been intersected;
            // MakeIntersecString receives it as title and treats only that section specially.
            bool tFirst = true;

            // The loop follows the stored text only; characters left in the new pattern after the
            // stored text ends are not examined, while a new pattern that ends first adds one
            // trailing '*'. Example: stored '???*' and new '??' give '?', '?' and then '*', so
            // '??*'.
            while (pos1 < m1)
            {
                sym1 = m_patternDesc[pos1];

                if (pos2 >= m2)
                {
                    if (!_star)
                    {
                        resultPattern += "*";
                    }
                    _star = true;
                    break;
                }

                sym2 = tmpPattern[pos2];

                if (sym1 == '\0')
                {
                    return false;
                }

                // A stored '*' absorbs any run of '*' and '?' at the current place in the new
                // pattern; pos2 stays put when the new pattern has a bracket or colon there, so
                // that section is compared with the next stored token.
                if (sym1 == '*')
                {

                    if (!_star)
                    {
                        resultPattern += "*";
                    }
                    _star = true;
                    pos1++;

                    while (sym2 == '*' || sym2 == '?')
                    {
                        pos2++;
                        if (pos2 >= m2)
                        {
                            break;
                        }
                        sym2 = tmpPattern[pos2];
                    }

                }
                else if (sym1 == '?')
                {

                    // Matching '?' survive only while no '*' was just written; a '?' pair right
                    // after a star makes the merge fail.
                    if (sym2 == '?')
                    {
                        if (_star)
                        {
                            return false;
                        }
                        resultPattern += "?";
                    }
                    else if (sym2 == '*')
                    {
                        if (!_star)
                        {
                            resultPattern += "*";
                        }
                        _star = true;
                    }
                    else if (sym2 == ':')
                    {
                        // A stored '?' against a new colon section: one star replaces both, the
                        // new section is skipped up to its closing colon, and the whole stored '?'
                        // run is skipped. pos1 is stepped back one and pos2 rests on the closing
                        // colon, so the shared increments below land just after each.
                        if (!_star)
                        {
                            resultPattern += "*";
                        }
                        _star = true;
                        pos2++;

                        if (pos2 >= m2)
                        {
                            break;
                        }
                        sym2 = tmpPattern[pos2];

                        while (sym2 != ':')
                        {
                            pos2++;
                            if (pos2 >= m2)
                            {
                                break;
                            }
                            sym2 = tmpPattern[pos2];

                            if (sym2 == '\0')
                            {
                                return false;
                            }
                        }

                        // skip subsequent '?'
                        while (sym1 == '?')
                        {
                            pos1++;
                            if (pos1 >= m1)
                            {
                                break;
                            }
                            sym1 = m_patternDesc[pos1];
                        }

                        // back to last '?'
                        pos1--;
                    }
                    else
                    {
                        // A stored '?' against a '<' or any other character in the new pattern
                        // fails the merge.
                        return false;
                    }
                    pos1++;
                    pos2++;
                }
                else if (sym1 == '<')
                {

                    // startString is the bracket's offset in the stored text, passed as position
                    // to MakeIntersecString.
                    int startString = pos1;

                    // Wildcards in the new pattern before its bracket are skipped. If the new
                    // pattern ends during this skip, sym2 is still a wildcard and the final else
                    // returns false.
                    while (sym2 == '*' || sym2 == '?')
                    {
                        pos2++;
                        if (pos2 >= m2)
                        {
                            if (!_star)
                            {
                                resultPattern += "*";
                            }
                            _star = true;
                            break;
                        }
                        sym2 = tmpPattern[pos2];
                    }

                    // A new colon section against a stored bracket: the bracket is skipped through
                    // its '>' and the colon section through its closing ':', and one star stands
                    // for both.
                    if (sym2 == ':')
                    {
                        n = PatternUtils.FindNoCase(m_patternDesc, ">", pos1);
                        if (n <= pos1)
                        {
                            return false;
                        }

                        pos1 = n + 1;

                        n = PatternUtils.FindNoCase(tmpPattern, ":", pos2 + 1);
                        if (n <= pos2)
                        {
                            return false;
                        }

                        pos2 = n + 1;

                        if (!_star)
                        {
                            resultPattern += "*";
                        }
                        _star = true;
                    }
                    else if (sym2 == '<')
                    {

                        // Two bracket sections: their contents without '<' and '>' are cut out and
                        // replaced by their intersection, which comes back with its own brackets.
                        // A missing closing '>' in either text fails the merge.
                        n = PatternUtils.FindNoCase(m_patternDesc, ">", pos1);
                        if (n <= pos1)
                        {
                            return false;
                        }
                        storedSegment = m_patternDesc.Substring(pos1 + 1, n - pos1 - 1);
                        pos1 = n + 1;

                        n = PatternUtils.FindNoCase(tmpPattern, @">", pos2);
                        if (n <= pos2)
                        {
                            return false;
                        }
                        newSegment = tmpPattern.Substring(pos2 + 1, n - pos2 - 1);
                        pos2 = n + 1;

                        // An empty intersection fails the whole merge; after a section a star may
                        // be written again, so _star is reset.
                        target = MakeIntersecString(storedSegment, newSegment, tFirst, startString);

                        if (string.IsNullOrEmpty(target))
                        {
                            return false;
                        }
                        tFirst = false;
                        resultPattern += target;
                        storedSegment = string.Empty;
                        newSegment = string.Empty;
                        target = string.Empty;
                        _star = false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (sym1 == ':')
                {
                    // A stored colon section not matched by one in the new pattern is skipped and
                    // replaced by a star; pos2 is not advanced, so the new token is compared with
                    // the next stored one.
                    if (sym2 != ':')
                    {
                        n = PatternUtils.FindNoCase(m_patternDesc, ":", pos1 + 1);
                        if (n <= pos1)
                        {
                            return false;
                        }

                        pos1 = n + 1;
                        if (!_star)
                        {
                            resultPattern += "*";
                        }
                        _star = true;
                    }
                    else
                    {
                        // Two colon sections: the contents between the colons are cut out of both
                        // texts and merged with GetStringUnion.
                        n = PatternUtils.FindNoCase(m_patternDesc, ":", pos1 + 1);
                        if (n <= pos1)
                        {
                            return false;
                        }
                        storedSegment = m_patternDesc.Substring(pos1 + 1, n - pos1 - 1);
                        pos1 = n + 1;

                        n = PatternUtils.FindNoCase(tmpPattern, ":", pos2 + 1);
                        if (n <= pos2)
                        {
                            return false;
                        }
                        newSegment = tmpPattern.Substring(pos2 + 1, n - pos2 - 1);
                        pos2 = n + 1;

                        // When the two share no alternative the union is empty and a star is
                        // written instead of a colon section.
                        target = GetStringUnion(storedSegment, newSegment);

                        if (string.IsNullOrEmpty(target))
                        {
                            if (!_star)
                            {
                                resultPattern += "*";
                            }
                            _star = true;
                        }
                        else
                        {
                            resultPattern += ":";
                            resultPattern += target;
                            resultPattern += ":";
                            _star = false;
                        }
                    }
                }
                else
                {
                    return false;
                }

            }

            if (string.IsNullOrEmpty(resultPattern))
            {
                return false;
            }

            m_patternDesc = resultPattern;
            return true;
        }

        /// <summary>
        /// Builds the pattern text for one set from its element list. Each element is a
        /// '|'-separated list of alternatives, and patternIndex[i] marks a colour element. Colours
        /// become '&lt;value&gt;' and must have one alternative; an element with a '*' alternative
        /// becomes '*'; one accepted by CheckSpecialString becomes ':value:'; otherwise
        /// alternatives of one length L give L '?' and mixed lengths give '*'. Example with the
        /// base CheckSpecialString: 'ab|cd', colour 'cyan' and '1|22' give '??&lt;cyan&gt;*'. An
        /// empty string signals failure.
        /// </summary>
        protected string MakePatternString(List<string> pattern, List<bool> patternIndex,
            List<string> examples, List<int> examplesIndex)
        {

            string result = string.Empty;

            string tmpStr;
            string tmpPattern = string.Empty;
            int n = pattern.Count;
            if (n <= 0)
            {
                return result;
            }

            bool isColor;
            List<string> subPatterns;
            for (int i = 0; i < n; i++)
            {
                tmpStr = pattern[i];
                isColor = patternIndex[i];
                // patternIndex needs an entry for every element; a failed split ends the build
                // with an empty result.
                if (!PatternUtils.GetParts('|', tmpStr, out subPatterns))
                {
                    return result;
                }

                // A colour with more than one alternative cannot be written as a single bracket
                // section, so the build fails.
                if (isColor)
                {
                    if (subPatterns.Count > 1)
                    {
                        return result;
                    }
                    tmpPattern += @"<";
                    tmpPattern += tmpStr;
                    tmpPattern += @">";
                    continue;
                }

                // One '*' alternative is enough for the whole element to become '*'.
                if (PatternUtils.FindNoCase(subPatterns, "*", 0) >= 0)
                {
                    tmpPattern += "*";
                    continue;
                }

                // The colon test comes before the length test, so an accepted element keeps its
                // exact text even when all alternatives share one length.
                if (CheckSpecialString(subPatterns, m_fixed, n, i, examples, examplesIndex))
                {
                    tmpPattern += ":";
                    tmpPattern += tmpStr;
                    tmpPattern += ":";
                    continue;
                }

                int nS = subPatterns.Count;
                if (nS <= 0)
                {
                    return result;
                }

                // All alternatives are compared with the first one's length; the loop breaks at
                // the first mismatch.
                int nLength = subPatterns[0].Length;


                int j;
                for (j = 1; j < nS; j++)
                {
                    if (subPatterns[j].Length != nLength)
                    {
                        break;
                    }
                }

                // Mixed lengths cannot be covered by a fixed run of '?', so '*' is written.
                if (j < nS)
                {
                    tmpPattern += "*";
                    continue;
                }

                for (j = 0; j < nLength; j++)
                {
                    tmpPattern += "?";
                }

            }

            return tmpPattern;
        }

        /// <summary>
        /// Intersects a stored bracket's contents str1 with a new bracket's contents str2 and
        /// returns the merged section including '&lt;' and '&gt;', or an empty string on failure.
        /// Sections after the first (title false) are compared as a whole. The first section is
        /// compared character by character in fixed mode, and otherwise around shared parts found
        /// by the PatternUtils intersection helpers, with '|' separating the kept parts and the
        /// gaps between them. position is the bracket's offset in the stored pattern.
        /// </summary>
        protected string MakeIntersecString(string str1, string str2, bool title, int position)
        {
            string result = string.Empty;

            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return result;
            }

            string resultPattern;

            List<string> parts;
            // str1 may itself come from an earlier merge, so it is split at '|'; the number of
            // parts selects the branch below.
            if (!PatternUtils.GetParts('|', str1, out parts))
            {
                return result;
            }

            int NumOfParts = parts.Count;
            if (NumOfParts <= 0)
            {
                return result;
            }

            // Later sections must be a single literal: identical text is kept, equal lengths
            // become a run of '?', and different lengths give '<*>'. Example: 'cyan' and 'blue'
            // give '<????>'.
            if (!title)
            {
                if (NumOfParts != 1)
                {
                    return result;
                }

                if (PatternUtils.CompareNoCase(str1, str2) == 0)
                {
                    resultPattern = @"<";
                    resultPattern += str1;
                    resultPattern += @">";
                    return resultPattern;
                }

                int nLen1 = str1.Length;
                int nLen2 = str2.Length;

                if (nLen1 == nLen2)
                {

                    if (nLen1 <= 0)
                    {
                        return result;
                    }

                    // A stored '*' can only get here against another one-character string, and
                    // then stays '<*>' instead of turning into '<?>'.
                    if (PatternUtils.CompareNoCase(str1, "*") == 0)
                    {
                        resultPattern = @"<*>";
                        return resultPattern;
                    }

                    resultPattern = "<";

                    for (int i = 0; i < nLen1; i++)
                    {
                        resultPattern += "?";
                    }

                    resultPattern += @">";

                }
                else
                {
                    resultPattern = @"<*>";
                    return resultPattern;
                }

            }
            else
            {
                // Fixed mode keeps characters that are equal at the same position and marks the
                // others '?'; this comparison is case-sensitive. Example: 'CY?N*' and 'CYAN'
                // compare 'CY?N' with 'CYAN' and give '<CY?N*>'.
                if (m_fixed)
                {
                    if (NumOfParts != 1)
                    {
                        return result;
                    }

                    int nLen1 = str1.Length;
                    int nLen2 = str2.Length;

                    if (nLen1 <= 0 || nLen2 <= 0)
                    {
                        return result;
                    }

                    bool bAsterix = false;
                    string copyOfStr = str1;

                    // A trailing '*' left by an earlier merge is removed before comparing and
                    // written back at the end; a stored text that is only '*' fails.
                    if (copyOfStr[nLen1 - 1] == '*')
                    {
                        nLen1--;
                        copyOfStr = copyOfStr.Substring(0, nLen1);
                        bAsterix = true;
                        if (nLen1 <= 0 || string.IsNullOrEmpty(copyOfStr))
                        {
                            return result;
                        }
                    }

                    // A length difference also ends the section with '*', and only the shorter
                    // length is compared. Example: 'CYAN' and 'CYANS' give '<CYAN*>'.
                    if (nLen1 != nLen2)
                    {
                        bAsterix = true;
                    }

                    int nLen = nLen1;

                    if (nLen2 < nLen1)
                    {
                        nLen = nLen2;
                    }

                    resultPattern = "<";
                    for (int j = 0; j < nLen; j++)
                    {
                        if (copyOfStr[j] == str2[j])
                        {
                            resultPattern += copyOfStr[j];
                        }
                        else
                        {
                            resultPattern += "?";
                        }
                    }
                    if (bAsterix)
                    {
                        resultPattern += "*";
                    }
                    resultPattern += ">";

                }
                else
                {
                    // not fixed
                    if (NumOfParts == 1)
                    {
                        // One literal in non-fixed mode: GetFirstIntersec supplies a shared part,
                        // and the result describes what lies before and after it in both strings.
                        string intersecPart = PatternUtils.GetFirstIntersec(str1, str2, m_fixed);

                        int iPos1;
                        int iPos2;

                        // Without a shared part the rule for later sections applies: equal lengths
                        // give '?' runs, different lengths '<*>'.
                        if (string.IsNullOrEmpty(intersecPart))
                        {

                            int nLen1 = str1.Length;
                            int nLen2 = str2.Length;

                            if (nLen1 == nLen2)
                            {
                                if (PatternUtils.CompareNoCase(str1, "*") == 0)
                                {
                                    resultPattern = @"<*>";
                                }
                                else
                                {
                                    resultPattern = @"<";
                                    for (int j = 0; j < nLen1; j++)
                                    {
                                        resultPattern += "?";
                                    }
                                    resultPattern += @">";
                                }
                            }
                            else
                            {
                                resultPattern = @"<*>";
                            }

                        }
                        else
                        {
                            iPos1 = PatternUtils.FindNoCase(str1, intersecPart, 0);
                            iPos2 = PatternUtils.FindNoCase(str2, intersecPart, 0);
                            if (iPos1 < 0 || iPos2 < 0)
                            {
                                return result;
                            }

                            // With the colour at the start of the stored pattern, a shared part
                            // found in the middle of both strings is searched again from the end,
                            // which also updates iPos1 and iPos2.
                            if (position == 0 && iPos1 > 0 && iPos2 > 0)
                            {
                                intersecPart = PatternUtils.GetLastIntersec(str1, str2, ref iPos1, ref iPos2,
                                    m_fixed);
                                if (string.IsNullOrEmpty(intersecPart) || iPos1 < 0 || iPos2 < 0)
                                {
                                    return result;
                                }
                            }

                            // Leading gap: equal offsets give that many '?' followed by '|',
                            // differing offsets give '*|', and offset 0 in both writes nothing.
                            // Example: with shared part 'CYAN' at offset 2 in 'xxCYAN' and
                            // 'yyCYAN', and position not 0, the result is '<??|CYAN>'.
                            resultPattern = @"<";

                            if (iPos1 == iPos2)
                            {
                                if (iPos1 > 0)
                                {
                                    for (int i = 0; i < iPos1; i++)
                                    {
                                        resultPattern += "?";
                                    }
                                    resultPattern += "|";
                                }
                            }
                            else
                            {
                                resultPattern += "*|";
                            }
                            resultPattern += intersecPart;

                            string tmpStr1 = str1;
                            string tmpStr2 = str2;

                            // The remainders after the shared part decide the tail: both empty
                            // close the section, and only one empty gives '|*>'.
                            tmpStr1 = tmpStr1.Substring(iPos1 + intersecPart.Length);
                            tmpStr2 = tmpStr2.Substring(iPos2 + intersecPart.Length);

                            if (string.IsNullOrEmpty(tmpStr1) || string.IsNullOrEmpty(tmpStr2))
                            {

                                if (string.IsNullOrEmpty(tmpStr1) && string.IsNullOrEmpty(tmpStr2))
                                {
                                    resultPattern += ">";
                                }
                                else
                                {
                                    resultPattern += "|*>";
                                }

                            }
                            else
                            {
                                // Both remainders non-empty: a second shared part is searched in
                                // them. If none is found, equal remainder lengths give '|' and
                                // that many '?', otherwise '|*'.
                                intersecPart = PatternUtils.GetLastIntersec(tmpStr1, tmpStr2, ref iPos1, ref iPos2,
                                    m_fixed);
                                if (string.IsNullOrEmpty(intersecPart) || iPos1 < 0 || iPos2 < 0)
                                {
                                    intersecPart = string.Empty;
                                    iPos1 = tmpStr1.Length;
                                    iPos2 = tmpStr2.Length;

                                    if (iPos1 < 0 || iPos2 < 0)
                                    {
                                        return result;
                                    }

                                    if (iPos1 == iPos2)
                                    {
                                        resultPattern += "|";
                                        for (int i = 0; i < iPos1; i++)
                                        {
                                            resultPattern += "?";
                                        }
                                        resultPattern += ">";
                                    }
                                    else
                                    {
                                        resultPattern += "|*>";
                                    }

                                }

                                else
                                {
                                    // With a second shared part, the gap before it, the part
                                    // itself and the gap after it are written in turn, each gap as
                                    // a '?' run for equal lengths and '*' otherwise.
                                    if (iPos1 == iPos2)
                                    {
                                        if (iPos1 > 0)
                                        {
                                            resultPattern += "|";
                                            for (int i = 0; i < iPos1; i++)
                                            {
                                                resultPattern += "?";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        resultPattern += "|*";
                                    }

                                    resultPattern += "|";
                                    resultPattern += intersecPart;

                                    tmpStr1 = tmpStr1.Substring(iPos1 + intersecPart.Length);
                                    tmpStr2 = tmpStr2.Substring(iPos2 + intersecPart.Length);

                                    iPos1 = tmpStr1.Length;
                                    iPos2 = tmpStr2.Length;

                                    if (iPos1 == iPos2)
                                    {
                                        if (iPos1 > 0)
                                        {
                                            resultPattern += "|";
                                            for (int i = 0; i < iPos1; i++)
                                            {
                                                resultPattern += "?";
                                            }
                                        }
                                        resultPattern += ">";

                                    }
                                    else
                                    {
                                        resultPattern += "|*>";
                                    }

                                }
                            }

                        }

                    }
                    else

                    // not fixe - multiple elements
                    {
                        // Several parts: str1 is an earlier merged section such as '??|CYAN'.
                        // Parts that are '*' or start with '?' are gaps, the others literals, and
                        // at most two literals are handled. Each literal is matched against str2
                        // and the section is rebuilt part by part, keeping the matched text and
                        // turning gaps into '?' runs when their width agrees with str2, or into
                        // '*' otherwise.
                        string tmpStr = string.Empty;
                        string intersecPart;
                        int n1 = 0, n2 = 0, n3 = 0, n4 = 0;
                        bool bWild;
                        string str;


                        bool skipColor = false;

                        int nParts = 0;
                        int NumOfColors = 0;

                        bWild = false;
                        resultPattern = string.Empty;
                        int k;

                        // skipColor is set when the first part is a gap, which selects
                        // GetLastIntersec for the last literal below.
                        if (PatternUtils.CompareNoCase(parts[0], "*") == 0)
                        {
                            skipColor = true;
                        } // skipColor
                        else
                        {
                            tmpStr = parts[0];

                            if (string.IsNullOrEmpty(tmpStr))
                            {
                                return result;
                            }

                            // NumOfColors ends as the total length of all parts when none is '*';
                            // a '*' part sets it to 0 and it then stays 0.
                            NumOfColors = tmpStr.Length;

                            if (tmpStr[0] == '?')
                            {
                                skipColor = true;
                                tmpStr = string.Empty;
                            }
                            else
                            {
                                nParts = 1;
                            }

                        }

                        // After this loop tmpStr is the last literal and nParts the number of
                        // literals.
                        for (k = 1; k < NumOfParts; k++)
                        {
                            if (PatternUtils.CompareNoCase(parts[k], "*") == 0)
                            {
                                NumOfColors = 0;
                                continue;
                            }

                            else
                            {
                                str = parts[k];

                                if (string.IsNullOrEmpty(str))
                                {
                                    return result;
                                }
                                if (str[0] != '?')
                                {
                                    tmpStr = str;
                                    nParts++;
                                } // nParts++

                                if (NumOfColors > 0)
                                {
                                    NumOfColors += str.Length;
                                } // position calc

                            } // not "*"
                        }

                        // Only gaps: the section becomes NumOfColors '?', or '<*>' when a '*' part
                        // was present. Example: '??|???' gives '<?????>'.
                        if (string.IsNullOrEmpty(tmpStr))
                        {
                            if (NumOfColors > 0)
                            {
                                resultPattern = @"<";
                                for (int i = 0; i < NumOfColors; i++)
                                {
                                    resultPattern += "?";
                                }
                                resultPattern += @">";
                            }
                            else
                            {
                                resultPattern = @"<*>";
                            }

                            return resultPattern;
                        }

                        // More than two literals fail the intersection.
                        if (nParts <= 0 || nParts > 2)
                        {
                            return result;
                        }

                        // The last literal is matched with GetLastIntersec when a gap or another
                        // literal precedes it, and with GetFirstIntersec otherwise; n1 is the
                        // match's offset in the literal and n3 its offset in str2.
                        if (skipColor || nParts > 1)
                        {
                            intersecPart = PatternUtils.GetLastIntersec(tmpStr, str2, ref n1, ref n3,
                                m_fixed);
                        }
                        else
                        {
                            intersecPart = PatternUtils.GetFirstIntersec(tmpStr, str2, m_fixed);
                            if (!string.IsNullOrEmpty(intersecPart))
                            {
                                n1 = PatternUtils.FindNoCase(tmpStr, intersecPart, 0);
                                n3 = PatternUtils.FindNoCase(str2, intersecPart, 0);

                                if (n1 < 0 || n3 < 0)
                                {
                                    return result;
                                }
                            }
                        }

                        // An empty lastLiteralMatch makes the rebuild turn the last literal wholly
                        // into gap width.
                        string lastLiteralMatch;
                        if (string.IsNullOrEmpty(intersecPart) || n1 < 0 || n3 < 0)
                        {
                            lastLiteralMatch = string.Empty;
                        }
                        else
                        {
                            lastLiteralMatch = intersecPart;
                        }

                        string firstLiteralMatch;
                        firstLiteralMatch = string.Empty;

                        // With two literals the first is matched only within str2 before n3, where
                        // the last literal's match starts, so the two matches keep their order; n2
                        // and n4 are its offsets in the literal and in the whole str2.
                        if (nParts > 1)
                        {
                            tmpStr = string.Empty;
                            for (k = 0; k < NumOfParts; k++)
                            {
                                if (PatternUtils.CompareNoCase(parts[k], "*") == 0)
                                {
                                    continue;
                                }


                                str = parts[k];
                                if (string.IsNullOrEmpty(str))
                                {
                                    return result;
                                }
                                if (str[0] == '?')
                                {
                                    continue;
                                }
                                tmpStr = str;
                                break;
                            }

                            if (string.IsNullOrEmpty(tmpStr))
                            {
                                return result;
                            } // tmpStr.IsEmpty()

                            // If that prefix of str2 is empty there is no room for the first
                            // literal and the intersection fails.
                            str = str2;
                            if (n3 >= 0)
                            {
                                str = str.Substring(0, n3);
                            }
                            if (string.IsNullOrEmpty(str))
                            {
                                return result;
                            }

                            intersecPart = PatternUtils.GetFirstIntersec(tmpStr, str, m_fixed);

                            if (!string.IsNullOrEmpty(intersecPart))
                            {
                                n2 = PatternUtils.FindNoCase(tmpStr, intersecPart, 0);
                                n4 = PatternUtils.FindNoCase(str2, intersecPart, 0);

                                if (n2 < 0 || n4 < 0)
                                {
                                    return result;
                                } // n2 < 0 || n4 < 0

                                firstLiteralMatch = intersecPart;

                            } // !intersecPart.IsEmpty()
                        }

                        // Rebuild pass: str is the part of str2 not yet consumed, so str2.Length -
                        // str.Length is the consumed count and n3 or n4 minus it is the match's
                        // offset in str. nColors is the pending gap width taken from the stored
                        // parts; bWild prevents two '*' parts in a row.
                        int nColors = 0;
                        int nColor;

                        int nPart = 0;
                        resultPattern = string.Empty;
                        str = str2;
                        for (k = 0; k < NumOfParts; k++)
                        {
                            tmpStr = parts[k];
                            // A '*' part drops the pending width, since a star covers it anyway.
                            if (PatternUtils.CompareNoCase(tmpStr, "*") == 0)
                            {
                                nColors = 0;
                                if (!bWild)
                                {
                                    if (!string.IsNullOrEmpty(resultPattern))
                                    {
                                        resultPattern += "|";
                                    }
                                    resultPattern += "*";
                                    bWild = true;
                                }
                                continue;
                            }

                            if (string.IsNullOrEmpty(tmpStr))
                            {
                                return result;
                            }

                            // A '?' part only widens the pending gap.
                            if (tmpStr[0] == '?')
                            {
                                nColors += tmpStr.Length;
                                continue;
                            }

                            nPart++;
                            if (nPart > 2)
                            {
                                return result;
                            }

                            if (nPart == nParts)
                            {
                                // A literal with no match turns wholly into gap width.
                                if (string.IsNullOrEmpty(lastLiteralMatch))
                                {
                                    nColors += tmpStr.Length;
                                    continue;
                                }

                                if (n1 < 0 || n3 < 0)
                                {
                                    return result;
                                } // n1<0 || n3<0

                                // The gap before the match is the pending width plus the match's
                                // offset inside the literal. If it equals the match's offset in
                                // the unconsumed str2 it is written as '?' characters, otherwise
                                // as one '*'; a zero gap writes nothing. Example: parts '??' and
                                // 'CYAN' with str2 'xxCYAN', if GetLastIntersec reports 'CYAN' at
                                // 0 in the literal and 2 in str2, give a gap of 2 equal to 2 - 0,
                                // so '??|CYAN' and finally '<??|CYAN>'.
                                nColors += n1;

                                if (nColors > 0)
                                {
                                    if (nColors == n3 - (str2.Length - str.Length))
                                    {
                                        if (!string.IsNullOrEmpty(resultPattern))
                                        {
                                            resultPattern += "|";
                                        }

                                        for (nColor = 0; nColor < nColors; nColor++)
                                        {
                                            resultPattern += "?";
                                        }

                                        bWild = false;
                                    }
                                    else if (!bWild)
                                    {
                                        if (!string.IsNullOrEmpty(resultPattern))
                                        {
                                            resultPattern += "|";
                                        }
                                        resultPattern += "*";
                                        bWild = true;
                                    }
                                }
                                nColors = 0;

                                if (!string.IsNullOrEmpty(resultPattern))
                                {
                                    resultPattern += "|";
                                }

                                // After the match, str drops everything up to its end, and the
                                // literal's unmatched tail becomes the next pending gap; a
                                // negative width fails.
                                resultPattern += lastLiteralMatch;
                                str = str.Substring(n3 -
                                    (str2.Length - str.Length) + lastLiteralMatch.Length);
                                nColors = tmpStr.Length - n1 - lastLiteralMatch.Length;
                                bWild = false;

                                if (nColors < 0)
                                {
                                    return result;
                                } // nColors<0

                            } // nPart==nParts
                            else
                            {
                                // The first of two literals is handled like the last one, using
                                // firstLiteralMatch, n2 and n4.
                                if (string.IsNullOrEmpty(firstLiteralMatch))
                                {
                                    nColors += tmpStr.Length;
                                    continue;
                                }

                                if (n2 < 0 || n4 < 0)
                                {
                                    return result;
                                } // n2<0 || n4<0

                                nColors += n2;

                                if (nColors > 0)
                                {
                                    if (nColors == n4 - (str2.Length - str.Length))
                                    {
                                        if (!string.IsNullOrEmpty(resultPattern))
                                        {
                                            resultPattern += "|";
                                        }

                                        for (nColor = 0; nColor < nColors; nColor++)
                                        {
                                            resultPattern += "?";
                                        }
                                        bWild = false;
                                    }
                                    else
                                    {
                                        if (!bWild)
                                        {
                                            if (!string.IsNullOrEmpty(resultPattern))
                                            {
                                                resultPattern += "|";
                                            }
                                            resultPattern += "*";
                                            bWild = true;
                                        }
                                    }
                                }

                                nColors = 0;
                                if (!string.IsNullOrEmpty(resultPattern))
                                {
                                    resultPattern += "|";
                                }

                                resultPattern += firstLiteralMatch;
                                str = str.Substring(n4 - (str2.Length - str.Length) +
                                    firstLiteralMatch.Length);
                                nColors = tmpStr.Length - n2 - firstLiteralMatch.Length;
                                bWild = false;

                                if (nColors < 0)
                                {
                                    return result;
                                } // nColors < 0

                            } // nPart!=nParts

                        } // k<NumOfParts


                        // The trailing gap is written as '?' only when it equals what is left of
                        // str2, otherwise as '*' unless a star was just written.
                        if (nColors > 0)
                        {
                            if (nColors == str.Length)
                            {
                                if (!string.IsNullOrEmpty(resultPattern))
                                {
                                    resultPattern += "|";
                                }

                                for (nColor = 0; nColor < nColors; nColor++)
                                {
                                    resultPattern += "?";
                                }
                                bWild = false;
                            }
                            else if (!bWild)
                            {
                                if (!string.IsNullOrEmpty(resultPattern))
                                {
                                    resultPattern += "|";
                                }
                                resultPattern += "*";
                                bWild = true;
                            }
                        }

                        if (string.IsNullOrEmpty(resultPattern))
                        {
                            return result;
                        }

                        // The parts are wrapped in brackets as one section.
                        str = "<";
                        str += resultPattern;
                        str += ">";
                        resultPattern = str;
                        str = string.Empty;
                        return resultPattern;

                    }


                } // not bFixed

            }

            return resultPattern;
        }

        /// <summary>
        /// Merges two '|'-separated alternative lists for colon sections: all parts of col1 in
        /// order, then the parts of col2 that matched nothing in col1. Each match removes one entry
        /// of col2, so duplicates are paired one to one. Returns empty when either list is empty,
        /// has an empty part, or the two share nothing, which AddPattern turns into '*'. Example:
        /// 'a|b' and 'b|c' give 'a|b|c'; 'a' and 'c' give an empty string.
        /// </summary>
        protected string GetStringUnion(string col1, string col2)
        {
            string result = string.Empty;
            string union = string.Empty;

            if (string.IsNullOrEmpty(col1) || string.IsNullOrEmpty(col2))
            {
                return result;
            }

            string sub = string.Empty;
            List<string> parts;

            if (!PatternUtils.GetParts('|', col1, out parts))
            {
                return result;
            }

            List<string> partsCopy;

            if (!PatternUtils.GetParts('|', col2, out partsCopy))
            {
                return result;
            }

            int nParts1 = parts.Count;
            int nParts = partsCopy.Count;

            if (nParts1 <= 0 || nParts <= 0)
            {
                return result;
            }

            int n = 0;

            for (int k = 0; k < nParts1; k++)
            {
                sub = parts[k];
                if (string.IsNullOrEmpty(sub))
                {
                    return result;
                }
                // A matched entry is removed so it is not appended again after the loop and cannot
                // match a second part of col1.
                int iPos = PatternUtils.FindNoCase(partsCopy, sub, 0);
                if (iPos >= 0)
                {
                    n++;
                    partsCopy.RemoveAt(iPos);
                }

                if (!string.IsNullOrEmpty(union))
                {
                    union += "|";
                }
                union += sub;
            }

            nParts = partsCopy.Count;


            if (nParts > 0)
            {
                for (int k = 0; k < nParts; k++)
                {
                    sub = partsCopy[k];
                    if (string.IsNullOrEmpty(sub))
                    {
                        return result;
                    }
                    if (!string.IsNullOrEmpty(union))
                    {
                        union += "|";
                    }
                    union += sub;
                }
            }

            // n counts the shared parts; without any the lists are treated as unrelated.
            if (n <= 0)
            {
                return result;
            }

            return union;
        }

    }


}
