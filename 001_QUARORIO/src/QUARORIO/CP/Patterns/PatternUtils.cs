/*
 * Supplies case-insensitive string helpers, kind codes for pattern examples, and the search for
 * text shared by a group of names. GetStringIntersec is the core. It finds a substring of the
 * first name that every other name contains, marks it with ':' as fixed text, and recurses on what
 * follows, so each name gets a '|'-separated pattern. The intersection searches and FindSign rest
 * on FindNoCase and CompareNoCase, which work on lowercased copies of the strings.
 */
using System.Collections.Generic;

namespace QUARORIO.CP.Patterns
{
    public static class PatternUtils
    {
        /// <summary>
        /// Kind codes stored alongside examples; PatternOne uses the CMYK, PANTONE and HKS values.
        /// </summary>
        public const int QUARORIO_PATTERNWIZ_DEFAULT = 0;
        public const int QUARORIO_PATTERNWIZ_CMYK = 1;
        public const int QUARORIO_PATTERNWIZ_PANTONE = 2;
        public const int QUARORIO_PATTERNWIZ_HKS = 3;
        public const int QUARORIO_PATTERNWIZ_CUSTOM = 4;

        /// <summary>
        /// Empty pieces between repeated separators are dropped. parts is assigned on every return,
        /// and the result is false when str is empty or holds only separators, e.g. ',,' with ','.
        /// </summary>
        public static bool GetParts(char sep, string str, out System.Collections.Generic.List<string> parts)
        {
            string[] pieces = str.Split(new char[] { sep }, System.StringSplitOptions.RemoveEmptyEntries);
            parts = new System.Collections.Generic.List<string>(pieces);
            if (str.Length == 0)
            {
                return false;
            }

            if (parts.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the start of the last occurrence of chStr in reference, or -1 when it is absent
        /// or longer than reference. The search uses plain IndexOf, which is case-sensitive, and
        /// restarts one character after each hit, so overlapping hits count: 'aaa' with 'aa' gives
        /// 1.
        /// </summary>
        public static int FindReverseNoCase(string reference, string chStr)
        {
            if (string.IsNullOrEmpty(chStr))
            {
                return -1;
            }

            int referenceLength = reference.Length;
            if (chStr.Length > referenceLength)
            {
                return -1;
            }

            int foundPos = reference.IndexOf(chStr);
            int lastPos = -1;
            while (foundPos >= 0)
            {
                lastPos = foundPos;
                foundPos = reference.IndexOf(chStr, foundPos + 1);
            }

            return lastPos;
        }

        /// <summary>
        /// Both strings are lowercased before IndexOf, so the position refers to the lowercased
        /// input; -1 means value was not found.
        /// </summary>
        public static int FindNoCase(string input, string value, int start)
        {
            return input.ToLower().IndexOf(value.ToLower(), start);
        }

        /// <summary>
        /// Returns the index of the first element at or after start that equals value ignoring
        /// case. A negative start counts as 0, and an empty value or a start past the end gives -1.
        /// </summary>
        public static int FindNoCase(System.Collections.Generic.List<string> input, string value, int start)
        {
            if (string.IsNullOrEmpty(value))
            {
                return -1;
            }

            int count = input.Count;
            int firstIndex = 0;
            if (start > 0)
            {
                firstIndex = start;
            }

            if (firstIndex >= count)
            {
                return -1;
            }

            for (int index = firstIndex; index < count; ++index)
            {
                if (CompareNoCase(input[index], value) == 0)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Null and empty are treated as equal and sort before any non-empty string; otherwise the
        /// lowercased strings are compared with CompareTo, so 0 means equal ignoring case.
        /// </summary>
        public static int CompareNoCase(string input, string value)
        {
            if (string.IsNullOrEmpty(input))
            {
                if (string.IsNullOrEmpty(value))
                {
                    return 0;
                }

                return -1;
            }

            if (string.IsNullOrEmpty(value))
            {
                return 1;
            }

            return input.ToLower().CompareTo(value.ToLower());
        }

        /// <summary>
        /// Candidates come from the first name: each start position from left to right and, at that
        /// start, each length from the longest down. The first candidate found in every other name
        /// wins, so the result is the leftmost shared text rather than the longest. Each pattern is
        /// the name's prefix and '|' if any, the shared text with ':', then '|' and the pattern of
        /// what follows. For example, ['scan_01','scan_02'] gives 'scan_0:|1' and 'scan_0:|2'.
        /// </summary>
        public static bool GetStringIntersec(System.Collections.Generic.List<string> names, out System.Collections.Generic.List<string> pats, bool first, bool fixe)
        {
            pats = new System.Collections.Generic.List<string>();
            pats.Clear();
            int count = names.Count;
            if (count <= 0)
            {
                return false;
            }

            // A single name is its own pattern, with no fixed marker.
            if (count == 1)
            {
                pats.Add(names[0]);
                return true;
            }

            string firstName = names[0];
            int firstLength = firstName.Length;
            if (firstLength <= 0)
            {
                return false;
            }

            System.Collections.Generic.List<string> remainders = new System.Collections.Generic.List<string>();
            for (int start = 0; start < firstLength; ++start)
            {
                for (int subLength = firstLength - start; subLength >= 1; --subLength)
                {
                    int matchPos = -1;
                    // Recursive calls pass first=false and skip one-character candidates, so a
                    // remainder is only split on shared text of two or more characters.
                    if (first || subLength > 1)
                    {
                        string common = firstName.Substring(start, subLength);
                        string prefix = firstName.Substring(0, start);
                        if (!string.IsNullOrEmpty(prefix))
                        {
                            prefix += "|";
                        }

                        string prefixedCommon = prefix + common;
                        string pat = prefixedCommon + ":";
                        pats.Add(pat);
                        string remainder = firstName.Substring(start + subLength);
                        if (string.IsNullOrEmpty(remainder))
                        {
                            remainder = "*";
                        }

                        remainders.Add(remainder);
                        for (int nameIndex = 1; nameIndex < count; ++nameIndex)
                        {
                            string name = names[nameIndex];
                            matchPos = FindNoCase(name, common, 0);
                            // With fixe, the shared text must start at the same offset as in the
                            // first name, and only the first occurrence in each name is checked.
                            if (fixe && matchPos != start)
                            {
                                matchPos = -1;
                            }

                            if (matchPos < 0)
                            {
                                break;
                            }

                            string namePrefix = name.Substring(0, matchPos);
                            if (!string.IsNullOrEmpty(namePrefix))
                            {
                                namePrefix += "|";
                            }

                            string namePrefixedCommon = namePrefix + common;
                            string namePat = namePrefixedCommon + ":";
                            pats.Add(namePat);
                            string nameRemainder = name.Substring(matchPos + subLength);
                            if (string.IsNullOrEmpty(nameRemainder))
                            {
                                nameRemainder = "*";
                            }

                            remainders.Add(nameRemainder);
                        }
                    }

                    // matchPos is still -1 when a name lacked the candidate or the candidate was
                    // skipped, so partial results are discarded before the next candidate.
                    if (matchPos < 0)
                    {
                        pats.Clear();
                        remainders.Clear();
                    }
                    else
                    {
                        // Every name matched, so each should have exactly one pattern and one
                        // remainder.
                        if (pats.Count != count || remainders.Count != count)
                        {
                            return false;
                        }

                        // When no name ended at the shared text, the remainders are searched for
                        // shared text in turn. For example, remainders ['1','2'] share nothing two
                        // characters long, so the recursive call returns them unchanged and they
                        // are appended after '|'.
                        int wildcardIndex = FindNoCase(remainders, "*", 0);
                        if (wildcardIndex < 0)
                        {
                            System.Collections.Generic.List<string> subPats;
                            if (!GetStringIntersec(remainders, out subPats, false, fixe))
                            {
                                return false;
                            }

                            if (subPats.Count != count)
                            {
                                return false;
                            }

                            for (int index = 0; index < count; ++index)
                            {
                                pats[index] += "|";
                                pats[index] += subPats[index];
                            }

                            subPats.Clear();
                        }
                        else
                        {
                            // At least one name ended at the shared text: the other names get
                            // their remainder appended as is, and the names that ended get nothing
                            // more.
                            for (int index = 0; index < count; ++index)
                            {
                                if (CompareNoCase(remainders[index], "*") != 0)
                                {
                                    pats[index] += "|";
                                    pats[index] += remainders[index];
                                }
                            }
                        }

                        remainders.Clear();
                        return true;
                    }
                }
            }

            // Top-level calls fail when nothing is shared; recursive calls fall back to the names
            // themselves as patterns.
            if (first)
            {
                return false;
            }

            pats = new System.Collections.Generic.List<string>(names);
            return true;
        }

        /// <summary>
        /// Returns the first substring of str1 found in str2 ignoring case, trying start positions
        /// left to right and the longest length first at each. With fixe, only the first occurrence
        /// in str2 is checked against the start offset. Empty input or no match gives an empty
        /// string.
        /// </summary>
        public static string GetFirstIntersec(string str1, string str2, bool fixe)
        {
            string noMatch = string.Empty;
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return noMatch;
            }

            string source = str1;
            string input = str2;
            int length = source.Length;
            for (int start = 0; start < length; ++start)
            {
                for (int subLength = length - start; subLength >= 1; --subLength)
                {
                    string candidate = source.Substring(start, subLength);
                    int foundPos = FindNoCase(input, candidate, 0);
                    if (fixe && foundPos != start)
                    {
                        foundPos = -1;
                    }

                    if (foundPos >= 0)
                    {
                        return candidate;
                    }
                }
            }

            return noMatch;
        }

        /// <summary>
        /// Searches from the longest length down, returning the longest substring of str1 that
        /// occurs in str2. pos1 receives its start in str1 and pos2 the last occurrence in str2.
        /// </summary>
        public static string GetLastIntersec(
          string str1,
          string str2,
          ref int pos1,
          ref int pos2,
          bool fixe)
        {
            pos1 = -1;
            pos2 = -1;
            string noMatch = string.Empty;
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return noMatch;
            }

            string source = str1;
            string input = str2;
            // Candidates are ordered by where they end in str1, from the last character back, and
            // at each end from the longest. So 'abcx' against 'zbc' tries 'abcx', 'bcx', 'cx' and
            // 'x' first, then 'abc', and returns 'bc' with pos1 1 and pos2 1.
            for (int length = source.Length; length > 0; --length)
            {
                for (int startIndex = 0; startIndex < length; ++startIndex)
                {
                    int subLength = length - startIndex;
                    string candidate = source.Substring(startIndex, subLength);
                    int foundPos = FindNoCase(input, candidate, 0);
                    if (foundPos < 0)
                    {
                        continue;
                    }

                    pos1 = startIndex;
                    pos2 = foundPos;
                    if (fixe && pos2 == startIndex)
                    {
                        return candidate;
                    }

                    // Later occurrences are scanned so pos2 ends on the last one or, with fixe,
                    // stops at one that starts at the same offset as in str1.
                    for (foundPos = FindNoCase(input, candidate, foundPos + 1); foundPos >= 0; foundPos = FindNoCase(input, candidate, foundPos + 1))
                    {
                        pos2 = foundPos;
                        if (fixe && pos2 == startIndex)
                        {
                            return candidate;
                        }
                    }

                    // With fixe, a candidate with no occurrence at its own offset is dropped and
                    // the search goes on, so the result may be empty with both positions at -1.
                    if (fixe)
                    {
                        pos1 = -1;
                        pos2 = -1;
                    }
                    else
                    {
                        return candidate;
                    }
                }
            }

            return noMatch;
        }

        /// <summary>
        /// Each entry is read as 'label|text', and sign is compared, ignoring case, with the text
        /// after the first '|'; the index of the first equal entry is returned. An entry with no
        /// '|', or with '|' first, ends the search with -1, so the entries after it are not
        /// checked.
        /// </summary>
        public static int FindSign(string sign, System.Collections.Generic.List<string> signs)
        {
            int count = signs.Count;
            if (string.IsNullOrEmpty(sign) || count <= 0)
            {
                return -1;
            }

            for (int index = 0; index < count; ++index)
            {
                string str = signs[index];
                int barPos = str.IndexOf("|");
                if (barPos > 0)
                {
                    str = str.Substring(barPos + 1);
                }
                else
                {
                    str = string.Empty;
                }

                if (string.IsNullOrEmpty(str))
                {
                    return -1;
                }

                if (CompareNoCase(str, sign) == 0)
                {
                    return index;
                }
            }

            return -1;
        }
    }
}
