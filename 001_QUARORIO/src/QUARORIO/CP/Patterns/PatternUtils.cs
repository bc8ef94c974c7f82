using System.Collections.Generic;

namespace QUARORIO.CP.Patterns
{
    public static class PatternUtils
    {
        public const int QUARORIO_PATTERNWIZ_DEFAULT = 0;
        public const int QUARORIO_PATTERNWIZ_CMYK = 1;
        public const int QUARORIO_PATTERNWIZ_PANTONE = 2;
        public const int QUARORIO_PATTERNWIZ_HKS = 3;
        public const int QUARORIO_PATTERNWIZ_CUSTOM = 4;

        /// <summary>
        /// Splits on one separator and drops empty pieces. It returns false for an empty string or
        /// a string made only of separators, but parts is always set.
        /// </summary>
        public static bool GetParts(char sep, string str, out System.Collections.Generic.List<string> parts)
        {
            string[] strArray = str.Split(new char[] { sep }, System.StringSplitOptions.RemoveEmptyEntries);
            parts = new System.Collections.Generic.List<string>(strArray);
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
        /// Returns the start of the last occurrence, or -1. Unlike the other "NoCase" helpers, this
        /// one compares with case.
        /// </summary>
        public static int FindReverseNoCase(string reference, string chStr)
        {
            if (string.IsNullOrEmpty(chStr))
            {
                return -1;
            }

            int length1 = reference.Length;
            if (chStr.Length > length1)
            {
                return -1;
            }

            int length2 = reference.IndexOf(chStr);
            int num = -1;
            while (length2 >= 0)
            {
                num = length2;
                length2 = reference.IndexOf(chStr, length2 + 1);
            }

            return num;
        }

        public static int FindNoCase(string input, string value, int start)
        {
            // Lower-cases both strings with the current culture before searching.
            return input.ToLower().IndexOf(value.ToLower(), start);
        }

        /// <summary>
        /// Returns the index of the first list entry equal to value, ignoring case, from start on.
        /// A negative start is treated as 0.
        /// </summary>
        public static int FindNoCase(System.Collections.Generic.List<string> input, string value, int start)
        {
            if (string.IsNullOrEmpty(value))
            {
                return -1;
            }

            int count = input.Count;
            int num = 0;
            if (start > 0)
            {
                num = start;
            }

            if (num >= count)
            {
                return -1;
            }

            for (int index = num; index < count; ++index)
            {
                if (CompareNoCase(input[index], value) == 0)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Empty and null count as equal and sort before any text. Otherwise it is a culture-aware
        /// comparison of the lower-cased strings.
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
        /// Finds the longest common substring, taken from the first name, that appears in all
        /// names. Each entry of pats becomes "prefix|common:|rest" in the same order as names.
        /// Without a wildcard remainder it recurses on the remainders. For "a_cyan.tif" and
        /// "a_mag.tif" the first match is "a_", which gives "a_:|cyan.tif" and "a_:|mag.tif".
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

            // A single name is its own pattern, with no ":" marker.
            if (count == 1)
            {
                pats.Add(names[0]);
                return true;
            }

            string name1 = names[0];
            int length1 = name1.Length;
            if (length1 <= 0)
            {
                return false;
            }

            System.Collections.Generic.List<string> stringList = new System.Collections.Generic.List<string>();
            // Tries start positions left to right and, for each, lengths longest first, so the
            // first match is the earliest start with its longest length.
            for (int index1 = 0; index1 < length1; ++index1)
            {
                for (int index2 = length1 - index1; index2 >= 1; --index2)
                {
                    int num1 = -1;
                    // Recursive calls (first false) skip one-character matches so remainders do
                    // not split into single letters.
                    if (first || index2 > 1)
                    {
                        string str1 = name1.Substring(index1, index2);
                        string str2 = name1.Substring(0, index1);
                        if (!string.IsNullOrEmpty(str2))
                        {
                            str2 += "|";
                        }

                        string str3 = str2 + str1;
                        string str4 = str3 + ":";
                        pats.Add(str4);
                        string str5 = name1.Substring(index1 + index2);
                        if (string.IsNullOrEmpty(str5))
                        {
                            str5 = "*";
                        }

                        stringList.Add(str5);
                        for (int index3 = 1; index3 < count; ++index3)
                        {
                            string name2 = names[index3];
                            num1 = FindNoCase(name2, str1, 0);
                            // With fixe set, the common part must start at the same offset in
                            // every name.
                            if (fixe && num1 != index1)
                            {
                                num1 = -1;
                            }

                            if (num1 < 0)
                            {
                                break;
                            }

                            string str6 = name2.Substring(0, num1);
                            if (!string.IsNullOrEmpty(str6))
                            {
                                str6 += "|";
                            }

                            string str7 = str6 + str1;
                            string str8 = str7 + ":";
                            pats.Add(str8);
                            string str9 = name2.Substring(num1 + index2);
                            if (string.IsNullOrEmpty(str9))
                            {
                                str9 = "*";
                            }

                            stringList.Add(str9);
                        }
                    }

                    // A failed match resets both lists for the next candidate length.
                    if (num1 < 0)
                    {
                        pats.Clear();
                        stringList.Clear();
                    }
                    else
                    {
                        if (pats.Count != count || stringList.Count != count)
                        {
                            return false;
                        }

                        // When any remainder is empty ("*"), remainders are appended as they are
                        // instead of being split further.
                        int num2 = FindNoCase(stringList, "*", 0);
                        if (num2 < 0)
                        {
                            System.Collections.Generic.List<string> pats1;
                            if (!GetStringIntersec(stringList, out pats1, false, fixe))
                            {
                                return false;
                            }

                            if (pats1.Count != count)
                            {
                                return false;
                            }

                            for (int index3 = 0; index3 < count; ++index3)
                            {
                                pats[index3] += "|";
                                pats[index3] += pats1[index3];
                            }

                            pats1.Clear();
                        }
                        else
                        {
                            for (int index3 = 0; index3 < count; ++index3)
                            {
                                if (CompareNoCase(stringList[index3], "*") != 0)
                                {
                                    pats[index3] += "|";
                                    pats[index3] += stringList[index3];
                                }
                            }
                        }

                        stringList.Clear();
                        return true;
                    }
                }
            }

            // At the top level, no common part means failure.
            if (first)
            {
                return false;
            }

            pats = new System.Collections.Generic.List<string>(names);
            return true;
        }

        /// <summary>
        /// Returns the first substring of str1 found in str2, earliest start first and longest
        /// first, ignoring case. With fixe set, it must sit at the same offset. Returns empty if
        /// nothing matches.
        /// </summary>
        public static string GetFirstIntersec(string str1, string str2, bool fixe)
        {
            string str3 = string.Empty;
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return str3;
            }

            string str4 = str1;
            string input = str2;
            int length = str4.Length;
            for (int index1 = 0; index1 < length; ++index1)
            {
                for (int index2 = length - index1; index2 >= 1; --index2)
                {
                    string str5 = str4.Substring(index1, index2);
                    int num = FindNoCase(input, str5, 0);
                    if (fixe && num != index1)
                    {
                        num = -1;
                    }

                    if (num >= 0)
                    {
                        return str5;
                    }
                }
            }

            return str3;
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
            string str3 = string.Empty;
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return str3;
            }

            string str4 = str1;
            string input = str2;
            for (int length = str4.Length; length > 0; --length)
            {
                for (int startIndex = 0; startIndex < length; ++startIndex)
                {
                    int index1 = length - startIndex;
                    string str5 = str4.Substring(startIndex, index1);
                    int index2 = FindNoCase(input, str5, 0);
                    if (index2 < 0)
                    {
                        continue;
                    }

                    pos1 = startIndex;
                    pos2 = index2;
                    if (fixe && pos2 == startIndex)
                    {
                        return str5;
                    }

                    for (index2 = FindNoCase(input, str5, index2 + 1); index2 >= 0; index2 = FindNoCase(input, str5, index2 + 1))
                    {
                        pos2 = index2;
                        if (fixe && pos2 == startIndex)
                        {
                            return str5;
                        }
                    }

                    // With fixe set, a match that never lines up with the same offset is discarded
                    // and the search goes on.
                    if (fixe)
                    {
                        pos1 = -1;
                        pos2 = -1;
                    }
                    else
                    {
                        return str5;
                    }
                }
            }

            return str3;
        }

        /// <summary>
        /// Returns the index of the first "Label|text" entry whose text equals sign, ignoring case.
        /// An entry without a label ends the search with -1.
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
                int num = str.IndexOf("|");
                if (num > 0)
                {
                    str = str.Substring(num + 1);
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
