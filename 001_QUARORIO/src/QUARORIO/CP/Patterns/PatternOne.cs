/*
 * Decides whether a list of name parts looks like a set of colour separations and records a
 * labelled example for each part it recognises. The override first checks any examples it is
 * given. Failing that, it tries colour words anywhere in a part and then single leading letters.
 * Each pass fills examples and examplesIndex in step, so examples[i] and examplesIndex[i] describe
 * the same hit, with the kind taken from the PatternUtils codes.
 */
namespace QUARORIO.CP.Patterns
{
    public class PatternOne : PatternBase
    {
        public PatternOne()
        {
        }

        /// <summary>
        /// Returns true when at least two parts match existing examples, when at least two colour
        /// words are found, or when at least three parts start with c, m, y or k.
        /// </summary>
        protected override bool CheckSpecialString(System.Collections.Generic.List<string> parts, bool fixe, int count, int pos, System.Collections.Generic.List<string> examples, System.Collections.Generic.List<int> examplesIndex)
        {
            int partCount = parts.Count;
            if (partCount <= 0)
            {
                return false;
            }

            int hitCount = 0;
            // A fixed-position request never counts as a colour set, even before any part is
            // looked at.
            if (fixe)
            {
                return false;
            }

            int index;
            string part;
            // When examples already exist, the lists are only read. A part counts when it equals,
            // ignoring case, the text after '|' in some example, and two such parts are enough.
            if (examples.Count > 0)
            {
                for (index = 0; index < partCount; ++index)
                {
                    part = parts[index];
                    // An empty part rejects the whole list.
                    if (string.IsNullOrEmpty(part))
                    {
                        return false;
                    }

                    int matchIndex = PatternUtils.FindSign(part, examples);
                    if (matchIndex >= 0)
                    {
                        ++hitCount;
                    }
                }

                if (hitCount >= 2)
                {
                    return true;
                }

                return false;
            }

            // Word pass: each colour word found anywhere in a part counts once, so a single part
            // such as 'cyan_black' gives two hits and two examples and already succeeds.
            for (index = 0; index < partCount; ++index)
            {
                part = parts[index];
                if (string.IsNullOrEmpty(part))
                {
                    return false;
                }

                int cyanPos = PatternUtils.FindNoCase(part, "cyan", 0);
                if (cyanPos >= 0)
                {
                    ++hitCount;
                    // An example is the label followed by the whole part, e.g. part 'scan_cyan'
                    // gives 'Cyan|scan_cyan'.
                    string label = "Cyan|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    // Index 1 marks a CMYK example, matching QUARORIO_PATTERNWIZ_CMYK.
                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                int magentaPos = PatternUtils.FindNoCase(part, "magenta", 0);
                if (magentaPos >= 0)
                {
                    ++hitCount;
                    string label = "Magenta|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                int yellowPos = PatternUtils.FindNoCase(part, "yellow", 0);
                if (yellowPos >= 0)
                {
                    ++hitCount;
                    string label = "Yellow|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                int blackPos = PatternUtils.FindNoCase(part, "black", 0);
                if (blackPos >= 0)
                {
                    ++hitCount;
                    string label = "Black|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                int pantonePos = PatternUtils.FindNoCase(part, "pantone", 0);
                if (pantonePos >= 0)
                {
                    ++hitCount;
                    // For Pantone, the part from the word onward is replaced by a wildcard, e.g.
                    // part 'job_pantone 185' (word at 4) gives 'PANTONE*|job_PANTONE*'.
                    string label = "PANTONE*|";
                    string examplePrefix = label + part.Substring(0, pantonePos);
                    string example = examplePrefix + "PANTONE*";
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    // Index 2 marks a Pantone example, matching QUARORIO_PATTERNWIZ_PANTONE.
                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_PANTONE);
                }

                int hksPos = PatternUtils.FindNoCase(part, "hks", 0);
                if (hksPos >= 0)
                {
                    ++hitCount;
                    // HKS examples are built the same way, e.g. part 'x_hks 12' (word at 2) gives
                    // 'HKS*|x_HKS*'.
                    string label = "HKS*|";
                    string examplePrefix = label + part.Substring(0, hksPos);
                    string example = examplePrefix + "HKS*";
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    // Index 3 marks an HKS example, matching QUARORIO_PATTERNWIZ_HKS.
                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_HKS);
                }
            }

            // Two hits are enough, and the examples from this pass stay in the lists for the
            // caller.
            if (hitCount >= 2)
            {
                return true;
            }

            // The word examples from the failed pass are dropped before the letter pass.
            examples.Clear();
            examplesIndex.Clear();
            // Letter pass: only a letter at position 0 counts, so 'c1' and 'K_plate' hit but 'ac'
            // does not.
            int letterHitCount = 0;
            for (index = 0; index < partCount; ++index)
            {
                part = parts[index];
                if (string.IsNullOrEmpty(part))
                {
                    return false;
                }

                int cPos = PatternUtils.FindNoCase(part, "c", 0);
                if (cPos == 0)
                {
                    ++letterHitCount;
                    string label = "Cyan|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                int mPos = PatternUtils.FindNoCase(part, "m", 0);
                if (mPos == 0)
                {
                    ++letterHitCount;
                    string label = "Magenta|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                int yPos = PatternUtils.FindNoCase(part, "y", 0);
                if (yPos == 0)
                {
                    ++letterHitCount;
                    string label = "Yellow|";
                    string example = label + part;
                    examples.Add(example);
                    int addedIndex = examples.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
                }

                // The k test ends the loop body, so a part that does not start with k moves on to
                // the next part here.
                int kPos = PatternUtils.FindNoCase(part, "k", 0);
                if (kPos != 0)
                {
                    continue;
                }

                ++letterHitCount;
                string blackLabel = "Black|";
                string blackExample = blackLabel + part;
                examples.Add(blackExample);
                int blackAddedIndex = examples.Count - 1;
                if (blackAddedIndex < 0)
                {
                    return false;
                }

                examplesIndex.Add(PatternUtils.QUARORIO_PATTERNWIZ_CMYK);
            }

            // This pass needs three hits, one more than the word pass, so ['C','M','Y'] succeeds
            // while ['C','M'] does not.
            if (letterHitCount >= 3)
            {
                return true;
            }

            // After too few letter hits, both lists are emptied so no examples from this pass
            // remain.
            examples.Clear();
            examplesIndex.Clear();
            return false;
        }
    }
}
