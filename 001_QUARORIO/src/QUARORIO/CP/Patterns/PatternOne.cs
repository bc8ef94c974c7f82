namespace QUARORIO.CP.Patterns
{
    public class PatternOne : PatternBase
    {
        public PatternOne()
        {
        }

        /// <summary>
        /// Decides whether a set of name parts looks like a colour-separation set. With examples
        /// already filled, it counts parts that match one of them; otherwise it fills examples and
        /// examplesIndex in step, one "Label|text" entry per hit. Returns true only for at least
        /// two hits on full colour words, or at least three on single leading letters.
        /// </summary>
        protected override bool CheckSpecialString(System.Collections.Generic.List<string> parts, bool fixe, int count, int pos, System.Collections.Generic.List<string> examples, System.Collections.Generic.List<int> examplesIndex)
        {
            int num1 = parts.Count;
            // An empty part list never counts as a colour set, whatever the other arguments are.
            if (num1 <= 0)
            {
                return false;
            }

            int num2 = 0;
            // Fixed-position matching is never treated as a colour set here.
            if (fixe)
            {
                return false;
            }

            int index;
            string str1;
            // A second call with the examples from the first one only checks them. At least two
            // parts must equal the text after the "|" of some example.
            if (examples.Count > 0)
            {
                for (index = 0; index < num1; ++index)
                {
                    str1 = parts[index];
                    // One empty part rejects the whole set, even after earlier parts matched.
                    if (string.IsNullOrEmpty(str1))
                    {
                        return false;
                    }

                    int num3 = PatternUtils.FindSign(str1, examples);
                    if (num3 >= 0)
                    {
                        ++num2;
                    }
                }

                if (num2 >= 2)
                {
                    return true;
                }

                return false;
            }

            // Full colour words are searched anywhere in the part, ignoring case. One part can hit
            // several words, and each hit adds its own example and counts once.
            for (index = 0; index < num1; ++index)
            {
                str1 = parts[index];
                if (string.IsNullOrEmpty(str1))
                {
                    return false;
                }

                int num4 = PatternUtils.FindNoCase(str1, "cyan", 0);
                if (num4 >= 0)
                {
                    ++num2;
                    string str2 = "Cyan|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    // Index 1 marks a CMYK example, matching QUARORIO_PATTERNWIZ_CMYK.
                    examplesIndex.Add(1);
                }

                int num5 = PatternUtils.FindNoCase(str1, "magenta", 0);
                if (num5 >= 0)
                {
                    ++num2;
                    string str2 = "Magenta|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(1);
                }

                int num6 = PatternUtils.FindNoCase(str1, "yellow", 0);
                if (num6 >= 0)
                {
                    ++num2;
                    string str2 = "Yellow|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(1);
                }

                int num7 = PatternUtils.FindNoCase(str1, "black", 0);
                if (num7 >= 0)
                {
                    ++num2;
                    string str2 = "Black|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(1);
                }

                int num8 = PatternUtils.FindNoCase(str1, "pantone", 0);
                if (num8 >= 0)
                {
                    ++num2;
                    // Spot colours keep only the text before the word and replace the rest with a
                    // wildcard. For "job_Pantone 185" this gives "PANTONE*|job_PANTONE*".
                    string str2 = "PANTONE*|";
                    string str3 = str2 + str1.Substring(0, num8);
                    string str4 = str3 + "PANTONE*";
                    examples.Add(str4);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    // Index 2 marks a Pantone example, matching QUARORIO_PATTERNWIZ_PANTONE.
                    examplesIndex.Add(2);
                }

                int num9 = PatternUtils.FindNoCase(str1, "hks", 0);
                if (num9 >= 0)
                {
                    ++num2;
                    string str2 = "HKS*|";
                    string str3 = str2 + str1.Substring(0, num9);
                    string str4 = str3 + "HKS*";
                    examples.Add(str4);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    // Index 3 marks an HKS example, matching QUARORIO_PATTERNWIZ_HKS.
                    examplesIndex.Add(3);
                }
            }

            if (num2 >= 2)
            {
                return true;
            }

            // The word examples from the failed pass are dropped before the letter pass.
            examples.Clear();
            examplesIndex.Clear();
            int num10 = 0;
            // The fallback pass accepts single-letter separations. A part counts only when it
            // starts with c, m, y or k, so "c.tif" counts but "abc.tif" does not.
            for (index = 0; index < num1; ++index)
            {
                str1 = parts[index];
                if (string.IsNullOrEmpty(str1))
                {
                    return false;
                }

                int num3 = PatternUtils.FindNoCase(str1, "c", 0);
                if (num3 == 0)
                {
                    ++num10;
                    string str2 = "Cyan|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(1);
                }

                int num4 = PatternUtils.FindNoCase(str1, "m", 0);
                if (num4 == 0)
                {
                    ++num10;
                    string str2 = "Magenta|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(1);
                }

                int num5 = PatternUtils.FindNoCase(str1, "y", 0);
                if (num5 == 0)
                {
                    ++num10;
                    string str2 = "Yellow|";
                    string str3 = str2 + str1;
                    examples.Add(str3);
                    int index4 = examples.Count - 1;
                    if (index4 < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(1);
                }

                int num6 = PatternUtils.FindNoCase(str1, "k", 0);
                // The black check comes last, so "continue" here skips only the remaining steps of
                // this part.
                if (num6 != 0)
                {
                    continue;
                }

                ++num10;
                string str4 = "Black|";
                string str5 = str4 + str1;
                examples.Add(str5);
                int index5 = examples.Count - 1;
                if (index5 < 0)
                {
                    return false;
                }

                examplesIndex.Add(1);
            }

            // Three leading-letter hits are needed, not two. Single letters match ordinary names
            // far more often than whole colour words.
            if (num10 >= 3)
            {
                return true;
            }

            // Leaves examples empty on failure so the caller can tell that no colour set was
            // found.
            examples.Clear();
            examplesIndex.Clear();
            return false;
        }
    }
}
