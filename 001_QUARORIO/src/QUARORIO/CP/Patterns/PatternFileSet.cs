/*
 * Builds a slot pattern shared by a group of file names and links such groups into a chain.
 * SetFiles runs PatternUtils.GetStringIntersec over the names. It wraps each name and its derived
 * pattern in a PatternFile, keeps the first in m_files and hands the rest to it through Set.
 * FinishSet then reads the parts back from m_files and folds each into m_pattern and
 * m_patternIndex through AddPattern, so FinishSet only has data to work on after SetFiles has
 * stored files. GetPattern returns copies of the merged slots, and AddFileSet appends further sets
 * at the tail of the m_next chain.
 */
namespace QUARORIO.CP.Patterns
{
    public class PatternFileSet
    {
        /// <summary>
        /// First PatternFile built by SetFiles; later files are passed to it through Set rather
        /// than stored in this class.
        /// </summary>
        private PatternFile m_files;
        /// <summary>
        /// Merged slots, one string per position: a fixed slot holds its shared text, and a
        /// variable slot holds the alternatives seen at that position joined by '|'.
        /// </summary>
        private System.Collections.Generic.List<string> m_pattern = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Parallel to m_pattern, with true marking a fixed slot; AddPattern adds, inserts and
        /// replaces entries in both lists together so their positions line up.
        /// </summary>
        private System.Collections.Generic.List<bool> m_patternIndex = new System.Collections.Generic.List<bool>();
        /// <summary>
        /// Next set in a singly linked chain grown by AddFileSet.
        /// </summary>
        private PatternFileSet m_next;

        public PatternFileSet()
        {
        }

        /// <summary>
        /// Clear here only drops the references held by this set.
        /// </summary>
        ~PatternFileSet()
        {
            Clear();
        }

        public PatternFileSet GetNext()
        {
            return m_next;
        }

        /// <summary>
        /// Each list is a new copy, so callers can change them without touching this set; desc
        /// stays empty when no files have been set.
        /// </summary>
        public void GetPattern(out System.Collections.Generic.List<string> pat, out System.Collections.Generic.List<bool> patIndex, out System.Collections.Generic.List<string> desc)
        {
            pat = new System.Collections.Generic.List<string>(m_pattern);
            patIndex = new System.Collections.Generic.List<bool>(m_patternIndex);
            desc = new System.Collections.Generic.List<string>();
            m_files?.GetPart(0, ref desc);
        }

        /// <summary>
        /// Returns false for an empty list, when no shared pattern is found, or when the pattern
        /// count differs from the file count; earlier content, including the m_next link, is
        /// cleared first.
        /// </summary>
        public bool SetFiles(System.Collections.Generic.List<string> files, bool fixe)
        {
            Clear();
            int count = files.Count;
            if (count <= 0)
            {
                return false;
            }

            System.Collections.Generic.List<string> pats;
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            // Passing first=true makes GetStringIntersec fail rather than fall back to the raw
            // names, so a set is only built when the names share some text; fixe requires that
            // text at the same offset as in the first name.
            if (!PatternUtils.GetStringIntersec(files, out pats, true, fixe))
            {
                return false;
            }

            if (pats.Count != count)
            {
                return false;
            }

            PatternFile patternFile = null;
            int index;
            // Pattern i belongs to file i, and each PatternFile gets a one-element part list
            // holding it.
            for (index = 0; index < count; ++index)
            {
                patternFile = new PatternFile(files[index]);
                if (patternFile == null)
                {
                    break;
                }

                parts.Clear();
                parts.Add(pats[index]);
                if (!patternFile.SetParts(parts))
                {
                    break;
                }

                // The first file becomes the head and every later one is handed to the head
                // through Set.
                if (m_files != null)
                {
                    if (!m_files.Set(patternFile))
                    {
                        break;
                    }
                }
                else
                {
                    m_files = patternFile;
                }

                // Reset after each file so that a non-null value after the loop means the loop
                // stopped on a failure.
                patternFile = null;
            }

            parts.Clear();
            // Any break leaves index below count, so a failure part way returns false even though
            // m_files may already hold the files added before it.
            if (patternFile != null || index < count)
            {
                patternFile = null;
                return false;
            }

            return true;
        }

        public void Clear()
        {
            m_files = null;
            m_pattern.Clear();
            m_patternIndex.Clear();
            m_next = null;
        }

        /// <summary>
        /// Rebuilds the merged slots from the parts of m_files. Returns false when there are no
        /// files or no parts, or when any part fails to merge.
        /// </summary>
        public bool FinishSet()
        {
            m_pattern.Clear();
            m_patternIndex.Clear();
            if (m_files == null)
            {
                return false;
            }

            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            if (!m_files.GetPart(0, ref parts))
            {
                return false;
            }

            int count = parts.Count;
            if (count <= 0)
            {
                return false;
            }

            // The first part lays out the slots because m_pattern was just emptied; each later
            // part is merged into them.
            for (int index = 0; index < count; ++index)
            {
                if (!AddPattern(parts[index]))
                {
                    return false;
                }
            }

            if (m_pattern.Count <= 0)
            {
                return false;
            }

            return true;
        }

        public bool AddFileSet(PatternFileSet pSet)
        {
            if (pSet == null)
            {
                return false;
            }

            if (m_next != null)
            {
                return m_next.AddFileSet(pSet);
            }

            m_next = pSet;
            return true;
        }

        /// <summary>
        /// Splits pattern on '|' into pieces: an empty piece becomes '*', and a piece with ':'
        /// after at least one character is fixed and cut at the colon. The first pattern defines
        /// the slots and a later one walks them in step, e.g. 'scan_0:|1' gives [scan_0 fixed, 1],
        /// then merging 'scan_0:|2' gives [scan_0, 1|2]. Returns false on a leading colon, on more
        /// pieces than slots, or when a fixed piece does not meet an equal fixed slot.
        /// </summary>
        public bool AddPattern(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }

            string rest = pattern;
            int slot = 0;
            int slotCount = m_pattern.Count;
            bool firstPattern = false;
            // An empty slot list means this is the first pattern, and it defines the slot layout.
            if (slotCount <= 0)
            {
                firstPattern = true;
            }

            int colonPos;
            bool isFixed;
            while (!string.IsNullOrEmpty(rest))
            {
                isFixed = false;
                int barPos = rest.IndexOf("|");
                string piece;
                if (barPos < 0)
                {
                    piece = rest;
                    rest = string.Empty;
                }
                else
                {
                    piece = rest.Substring(0, barPos);
                    rest = rest.Substring(barPos + 1);
                }

                if (string.IsNullOrEmpty(piece))
                {
                    piece = "*";
                }
                else
                {
                    // Text after the colon is dropped, and a colon at the very start of a piece
                    // makes the whole pattern invalid.
                    colonPos = piece.IndexOf(":");
                    if (colonPos > 0)
                    {
                        isFixed = true;
                        piece = piece.Substring(0, colonPos);
                    }
                    else if (colonPos == 0)
                    {
                        return false;
                    }
                }

                if (firstPattern)
                {
                    m_pattern.Add(piece);
                    int addedIndex = m_pattern.Count - 1;
                    if (addedIndex < 0)
                    {
                        return false;
                    }

                    if (isFixed)
                    {
                        m_patternIndex.Add(true);
                    }
                    else
                    {
                        m_patternIndex.Add(false);
                    }
                }
                else
                {
                    // A later pattern may not have more pieces than there are slots; slots past
                    // the end of a shorter pattern are left unchanged.
                    if (slot >= slotCount)
                    {
                        return false;
                    }

                    if (isFixed)
                    {
                        // This pattern has no variable piece before the fixed one, so '*' is
                        // recorded as its alternative for the variable slot, and the fixed piece
                        // must then meet the following slot. For example, slots [a, x fixed]
                        // merged with 'x:' turn slot 0 into 'a|*'.
                        if (m_patternIndex.Count <= slot || !m_patternIndex[slot])
                        {
                            m_pattern[slot] += "|*";
                            ++slot;
                            if (m_patternIndex.Count <= slot || !m_patternIndex[slot])
                            {
                                return false;
                            }
                        }

                        // Fixed text must match ignoring case; a different fixed value rejects the
                        // pattern.
                        if (PatternUtils.CompareNoCase(m_pattern[slot], piece) != 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A variable piece where a fixed slot stands means earlier patterns had
                        // nothing here. A new variable slot holding '*' is inserted before the
                        // fixed one, and the piece is appended to it, giving '*|piece'.
                        if (m_patternIndex.Count > slot && m_patternIndex[slot])
                        {
                            System.Collections.Generic.List<string> newPattern = new System.Collections.Generic.List<string>();
                            System.Collections.Generic.List<bool> newPatternIndex = new System.Collections.Generic.List<bool>();
                            int earlierSlot = 0;
                            for (; earlierSlot < slot; ++earlierSlot)
                            {
                                newPattern.Add(m_pattern[earlierSlot]);
                                newPatternIndex.Add(m_patternIndex[earlierSlot]);
                            }

                            newPattern.Add("*");
                            newPatternIndex.Add(false);
                            int laterSlot = slot;
                            for (; laterSlot < slotCount; laterSlot++)
                            {
                                newPattern.Add(m_pattern[laterSlot]);
                                newPatternIndex.Add(m_patternIndex[laterSlot]);
                            }

                            // slotCount grows with the inserted slot so the later bounds check
                            // covers it.
                            ++slotCount;
                            m_pattern = new System.Collections.Generic.List<string>(newPattern);
                            m_patternIndex = new System.Collections.Generic.List<bool>(newPatternIndex);
                            if (m_pattern.Count != slotCount)
                            {
                                return false;
                            }
                        }

                        // Alternatives build up in merge order, e.g. 'a' then 'c' gives 'a|c'.
                        m_pattern[slot] += "|";
                        m_pattern[slot] += piece;
                    }
                }

                ++slot;
            }

            return true;
        }
    }
}
