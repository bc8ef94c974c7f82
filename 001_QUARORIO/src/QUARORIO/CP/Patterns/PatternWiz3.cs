/*
 * Builds and checks file-name patterns for a pattern wizard. It reads a pattern of the form
 * prefix<group>rest, which may carry a colour list between two ':' characters, and derives
 * candidate titles, a colour zone and a highlighted example from it. Later it turns a chosen title
 * and colour list back into pattern text, descriptions and PatternPartData entries. FillOne drives
 * the first half: it may install a manual template, then calls Fill, which parses the group
 * through GetParameter and fills titles with FillTitles, and then FillColors, which finds the zone
 * and refreshes the example. The fields m_min, m_max, m_descPart, m_desc and the title list are
 * shared state set by these steps and read by the Rewrite, GetColorXML and GetTitleXML methods.
 * Until one of them sets m_min and m_max, the defaults 0 and -1 make every zone check fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARORIO.CP.CPCheckSoftProofing;
using QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem;

namespace QUARORIO.CP.Patterns
{
    /// <summary>
    /// Helper class to calculate all necessary information from the <see cref="PatternWizardData"/> class.
    /// </summary>
    public class PatternWiz3
    {
        /// <summary>
        /// Shared wizard state. The constructor writes Fixed and CustomColor into it, and later
        /// calls read and overwrite ColorsChk, Position, Length, Colors and ColorsIndex, so every
        /// method here depends on what earlier calls left in it.
        /// </summary>
        private PatternWizardData _data;

        // Pattern local copy
        private string m_pattern = string.Empty;

        // Desc local copy
        private List<string> m_desc = new List<string>();

        /// <summary>
        /// Chosen at construction. When true, FillOne replaces the pattern with a default template,
        /// FillTitles offers only "-custom-", and RefreshColorExample leaves the example empty for
        /// non-fixed data.
        /// </summary>
        private bool m_manuel;

        // In manual mode specify if there is already user's filter used
        private int m_descPart = -1;

        /// <summary>
        /// Candidate titles built by FillTitles. Only its manual branch removes entries, so titles
        /// from an earlier fill on the same instance stay ahead of new ones. After a successful
        /// fill the list ends with "-custom-".
        /// </summary>
        private List<string> m_titles;
        /// <summary>
        /// Index into m_titles of the title to preselect. It is -1 until FillTitles succeeds. After
        /// that it is 0 in manual mode, the "-custom-" index when CustomColor is set, or the index
        /// of the title matching the previous selection.
        /// </summary>
        private int m_preferedTitles;
        /// <summary>
        /// Start of the colour zone, counted as a character position in the pattern text with
        /// '&lt;' and '&gt;' left out. FillColors and the Rewrite methods set it, and Position is
        /// clamped to it.
        /// </summary>
        private int m_min;
        /// <summary>
        /// End of the colour zone. FillColors sets it inclusive (min + width - 1), while the
        /// Rewrite methods set it to min plus the tail length. -1 together with m_min 0 gives m_max
        /// &lt; m_min, which RefreshColorExample and GetColorXML treat as no zone.
        /// </summary>
        private int m_max = -1;
        /// <summary>
        /// Readable example built by RefreshColorExample: the joined description parts with
        /// trailing colons removed, prefixed by "..." for fixed data. It is empty whenever no
        /// example can be built.
        /// </summary>
        private string m_example = string.Empty;
        /// <summary>
        /// Start of the highlighted zone inside m_example. For fixed data this is Position - m_min
        /// + 3, where the 3 skips the leading "...". For other data it is the length of the text
        /// before the selected part.
        /// </summary>
        private int m_exampleSelectionStart = -1;
        /// <summary>
        /// Holds the highlight length, not an end index: _data.Length for fixed data, the selected
        /// part's length otherwise.
        /// </summary>
        private int m_exampleSelectionEnd = -1;
        /// <summary>
        /// Which m_desc entry RefreshColorExample shows. It stays 0 unless changed elsewhere, and
        /// is wrapped there to the last entry when negative and to 0 when past the end.
        /// </summary>
        private int m_descCurrent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pattern"></param>
        /// <param name="desc"></param>
        /// <param name="manuel">Specify if it's creation (true) or edition (false)</param>
        /// <param name="custom"></param>
        /// <param name="fixe"></param>
        public PatternWiz3(PatternWizardData data, string pattern, List<string> desc, bool manuel, bool custom, bool fixe)
        {
            _data = data;

            // Init fixe and custom
            _data.Fixed = fixe;
            _data.CustomColor = custom;

            // m_manuel decides whether FillOne swaps in a template. m_pattern is what
            // GetParameter, Fill and GetColorXML parse.
            m_manuel = manuel;
            m_pattern = pattern;

            m_titles = new List<string>();
            m_preferedTitles = -1;

            // Keeps the caller's list object itself, not a copy. The Add calls in FillOne and the
            // Clear and Add calls in the Rewrite methods therefore change the caller's list too.
            m_desc = desc;
        }

        /// <summary>
        /// Get all patterns found in the file
        /// </summary>
        public List<string> Patterns
        {
            // Returns the live list, so a caller holding it sees titles added or removed by later
            // fills.
            get
            {
                return m_titles;
            }
        }

        /// <summary>
        /// Get the prefered patterns found in the file
        /// </summary>
        public int PreferedPattern
        {
            // -1 until FillTitles has completed successfully; after that it is an index into
            // Patterns.
            get
            {
                return m_preferedTitles;
            }
        }

        #region Pattern

        /// <summary>
        /// Parses m_pattern as prefix&lt;group&gt;rest. prefix is the text before the first '&lt;'.
        /// The group is the text between that '&lt;' and the next '&gt;', split on '|' by
        /// PatternUtils.GetParts, and parts is cleared if the split reports failure. For
        /// "*&lt;AB|??&gt;x" the prefix is "*" and the group text is "AB|??". size is parts.Count,
        /// which Fill requires to be 1 to 3.
        /// </summary>
        private void GetParameter(out List<string> parts, out string prefix, out int size)
        {
            prefix = String.Empty;
            string cr = String.Empty;
            int pos = m_pattern.IndexOf("<");
            if (pos >= 0)
            {
                // A '<' at index 0 leaves the prefix empty.
                if (pos > 0)
                {
                    prefix = m_pattern.Substring(0, pos);
                }

                cr = m_pattern.Substring(pos + 1);
                // Only the first '>' after the '<' closes the group. Without one, the group text
                // is dropped entirely and no parts describe it.
                pos = cr.IndexOf(">");
                if (pos < 0)
                {
                    cr = String.Empty;
                }
                else
                {
                    cr = cr.Substring(0, pos);
                }
            }

            // With no '<' at all the group text is still empty, so the parts come from splitting
            // an empty string.
            if (!PatternUtils.GetParts('|', cr, out parts))
            {
                parts.Clear();
            }

            cr = String.Empty;
            size = parts.Count;
        }

        /// <summary>
        /// Specify if there exsit some color/bit on this zone
        /// </summary>
        /// <param name="oldSel"></param>
        /// <returns></returns>
        public bool FillOne(string oldSel)
        {
            // Starts from an unchecked colour state, so any failure below leaves ColorsChk false
            // and the example empty.
            EmptyColors();

            // Manual mode discards the incoming pattern and installs a default template before
            // parsing.
            if (m_manuel)
            {
                // With CustomColor set, the user's Colors list is kept as it is. Otherwise it is
                // rebuilt: empty for fixed data, the four CMYK defaults for other data.
                if (!_data.CustomColor)
                {
                    _data.Colors.Clear();
                    _data.ColorsIndex.Clear();

                    if (!_data.Fixed)
                    {
                        // Each default entry is name|value with index 1. That is the index
                        // GetColorXMLCMYK passes to CheckColor when it looks up Cyan, Magenta,
                        // Yellow and Black.
                        _data.Colors.Add("Cyan|Cyan");
                        _data.ColorsIndex.Add(1);
                        _data.Colors.Add("Magenta|Magenta");
                        _data.ColorsIndex.Add(1);
                        _data.Colors.Add("Yellow|Yellow");
                        _data.ColorsIndex.Add(1);
                        _data.Colors.Add("Black|Black");
                        _data.ColorsIndex.Add(1);
                    }
                }

                // Fixed template: eight '?' marks in the group and eight after it. It has no ':',
                // so Fill returns an empty colour list and FillColors only clears colours. The
                // description is appended to m_desc, not put in place of earlier entries.
                if (_data.Fixed)
                {
                    m_pattern = "<";
                    m_pattern += "????????";
                    m_pattern += ">";
                    m_pattern += "????????";
                    m_desc.Add("????????:|????????");
                }
                else
                {
                    // Non-fixed template: the colour list sits between the two ':' characters.
                    // Each description puts its colour as the second '|' part, so FillColors finds
                    // colour position 1 in all four and sets m_descPart to 1.
                    m_pattern = "<*>:Cyan|Magenta|Yellow|Black:<.>*";
                    m_desc.Add("title:|Cyan|.ext:");
                    m_desc.Add("title:|Magenta|.ext:");
                    m_desc.Add("title:|Yellow|.ext:");
                    m_desc.Add("title:|Black|.ext:");
                }
            }

            string dbl;

            // Check if title is valid
            if (!Fill(oldSel, out dbl))
            {
                return false;
            }

            // FillColors copies this into ColorsChk when it succeeds, which turns the colour zone
            // on.
            bool oldChk = true;

            // Check if color is valid
            if (!FillColors(dbl, oldChk))
            {
                // Clears the colour state that FillColors may have half applied before reporting
                // failure. Titles generated by Fill stay in the list.
                EmptyColors();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the group (1 to 3 parts), fills the title list, then extracts dbl, the text
        /// between the first and second ':' of m_pattern. A pattern without any ':' is accepted and
        /// gives an empty dbl. A single ':' or an empty "::" is an error. For
        /// "&lt;*&gt;:Cyan|Magenta:&lt;.&gt;*" dbl is "Cyan|Magenta". Titles are already added to
        /// m_titles when the ':' check fails.
        /// </summary>
        private bool Fill(string oldSel, out string dbl)
        {
            dbl = string.Empty;

            int size;
            string prefix;
            List<string> parts;
            GetParameter(out parts, out prefix, out size);

            // Check the length of pattern
            if (size <= 0)
            {
                return false;
            }
            // Four or more parts are rejected, because FillTitles has branches for one, two and
            // three only.
            if (size > 3)
            {
                return false;
            }

            bool ret = FillTitles(parts, prefix, oldSel);
            if (!ret)
                return ret;

            // Check dbl
            bool error = false;
            // The ':' search covers the whole m_pattern, prefix and group included, not just the
            // text after '>'.
            int pos = m_pattern.IndexOf(":");
            if (pos >= 0)
            {
                dbl = m_pattern.Substring(pos + 1);
                pos = dbl.IndexOf(":");
                // A ':' without a closing ':' leaves dbl holding the rest of the pattern, but the
                // error flag makes Fill fail anyway.
                if (pos < 0)
                {
                    error = true;
                }
                else
                {
                    dbl = dbl.Substring(0, pos);
                    if (String.IsNullOrEmpty(dbl))
                    {
                        error = true;
                    }
                }
            }

            return !error;
        }

        /// <summary>
        /// Locates the colour zone named by cols and turns the colour checkbox on. Empty cols means
        /// there is no colour zone: colours are cleared and the call still succeeds. Fixed data
        /// maps the zone to bracket-free character bounds m_min..m_max and clamps Position and
        /// Length into them. Non-fixed data finds which '|' part of each description holds a colour
        /// and stores that index in m_descPart. Success ends by setting ColorsChk from oldChk and
        /// rebuilding the example.
        /// </summary>
        private bool FillColors(string cols, bool oldChk)
        {
            if (String.IsNullOrEmpty(cols))
            {
                EmptyColors();
                return true;
            }

            // Manage with fixed data
            if (_data.Fixed)
            {
                // Only the text before the first '*' names the zone, so "12*" searches for "12". A
                // cols that starts with '*' leaves nothing to search for and just clears colours.
                string col = cols;

                int pos = col.IndexOf("*");
                if (pos >= 0)
                {
                    col = col.Substring(0, pos);
                }

                if (String.IsNullOrEmpty(col))
                {
                    EmptyColors();
                    return true;
                }

                // The match position that PatternUtils.FindReverseNoCase reports is an index into
                // the raw pattern, which still contains '<' and '>'.
                pos = PatternUtils.FindReverseNoCase(m_pattern, col);
                if (pos < 0)
                {
                    return false;
                }
                string str = m_pattern.Substring(0, pos);

                int min, max;

                // Each '<' and '>' before the match shifts later characters by one. Subtracting
                // their count turns the raw index into a position in the bracket-free text.
                // Example: in "<????>:12:" the match "12" is at raw index 7, and one '<' and one
                // '>' precede it, so min is 5.
                int idx = str.IndexOf("<");
                while (idx >= 0)
                {
                    pos--;
                    idx = str.IndexOf("<", idx + 1);
                }
                idx = str.IndexOf(">");
                while (idx >= 0)
                {
                    pos--;
                    idx = str.IndexOf(">", idx + 1);
                }
                // A negative result means more brackets than characters came before the match, and
                // the zone is refused.
                if (pos < 0)
                {
                    return false;
                }
                min = pos;
                // The zone width is the match length minus any brackets inside it. A zone made
                // only of brackets gives width 0 and fails.
                pos = col.Length;

                str = col;
                idx = str.IndexOf("<");
                while (idx >= 0)
                {
                    pos--;
                    idx = str.IndexOf("<", idx + 1);
                }
                idx = str.IndexOf(">");
                while (idx >= 0)
                {
                    pos--;
                    idx = str.IndexOf(">", idx + 1);
                }
                if (pos <= 0)
                {
                    return false;
                }

                // Inclusive upper bound: for min 5 and width 2, max is 5 + 2 - 1 = 6.
                max = min + pos - 1;
                if (max < min)
                {
                    return false;
                }

                m_min = min;
                m_max = max;

                // Clamps the selection into the zone. Example with min 5 and max 6: Position 0
                // becomes 5, and a Length of 0 becomes the default 3. Since 5 + 3 - 1 = 7 exceeds
                // 6, Length is then cut to 6 - 5 + 1 = 2.
                if (_data.Position < m_min)
                {
                    _data.Position = m_min;
                }
                if (_data.Position > m_max)
                {
                    _data.Position = m_max;
                }

                // Any zero or negative Length is replaced by the default width 3 before it is
                // trimmed to fit.
                if (_data.Length <= 0)
                {
                    _data.Length = 3;
                }
                if ((_data.Position + _data.Length - 1) > m_max)
                {
                    _data.Length = m_max - _data.Position + 1;
                }
            }
            else // Manage with not fixed data
            {
                // Non-fixed: cols is a '|' list of colour names such as
                // "Cyan|Magenta|Yellow|Black", and each description in m_desc is a '|' list that
                // should hold one of them.
                List<string> parts;
                if (!PatternUtils.GetParts('|', cols, out parts))
                {
                    parts.Clear();
                }
                int sizepart = parts.Count;
                int size = m_desc.Count;
                // Needs at least one colour and one description to compare, otherwise the zone
                // cannot be located.
                if (sizepart <= 0 || size <= 0)
                {
                    return false;
                }

                // Try to find color of first zone
                int pos;
                // FindColor returns the part index, within the first description, of the first
                // colour from cols that it finds. For "title:|Cyan|.ext:" it returns 1.
                pos = FindColor(m_desc[0], parts);
                if (pos < 0)
                {
                    return false;
                }

                // Every other description must hold its colour at the same part index, otherwise
                // the zone is ambiguous and the fill fails.
                if (size > 1)
                {
                    // Check if color of pattern zone is ok
                    for (int i = 1; i < size; i++)
                    {
                        if (FindColor(m_desc[i], parts) != pos)
                        {
                            return false;
                        }
                    }
                }

                // RefreshColorExample uses this index to split each description around the
                // highlighted part.
                m_descPart = pos;
            }

            // Validate color checkbox
            _data.ColorsChk = oldChk;

            // false rebuilds m_example without asking for RefreshTestTree.
            RefreshColorExample(false);

            return true;
        }

        /// <summary>
        /// Generates the candidate titles for the parsed group and picks the preferred one. Each
        /// title is the prefix, a '&lt;...&gt;' group marking the variable zone, and trailing text
        /// ending in "...". The branch depends on how many parts the group has (1, 2 or 3) and
        /// whether the first part is "*", contains '?', or is literal. A "*" prefix is refused
        /// whenever the title would start its group with a wildcard. The list then gets a final
        /// "-custom-" entry and m_preferedTitles is set.
        /// </summary>
        private bool FillTitles(List<string> parts, string prefix, string oldSel)
        {
            int size = parts.Count;
            // The first part must be non-empty in every branch.
            string part1 = parts[0];
            if (String.IsNullOrEmpty(part1))
            {
                return false;
            }

            string title;
            // Manual fixed template: the whole pattern becomes the single title, for example
            // "<????????>????????...". The manual branch further down then removes it again.
            if ((size == 1) && _data.Fixed && m_manuel)
            {
                title = m_pattern;
                title += "...";
                m_titles.Add(title);
            }
            else if (size == 1)
            {
                // Fixed, not manual: the first title turns the whole group into '?' marks. If the
                // group has literal characters, up to two more titles split it at the boundary
                // between literals and '?' marks.
                if (_data.Fixed)
                {
                    if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                    {
                        return false;
                    }

                    int length = part1.Length;
                    if (length <= 0)
                    {
                        return false;
                    }

                    title = prefix;
                    title += "<";

                    // fixed2 records whether any character of the group is not '?', which decides
                    // whether the split titles are tried.
                    bool fixed2 = false;
                    int i;
                    for (i = 0; i < length; i++)
                    {
                        title += "?";
                        if (part1[i] != '?')
                        {
                            fixed2 = true;
                        }
                    }
                    title += ">...";

                    m_titles.Add(title);

                    // Example for group "AB??CD": the first title was "<??????>...". Here i stops
                    // at 2, giving "AB<????>...", then j stops at 4, giving "<????>CD...". That
                    // last title has j marks because it covers everything before the literal tail,
                    // leading literals included.
                    if (fixed2)
                    {
                        title = String.Empty;

                        for (i = 0; i < length; i++)
                        {
                            if (part1[i] == '?')
                            {
                                break;
                            }
                        }

                        // Only when the group starts with literals and a '?' follows them.
                        if ((i > 0) && (i < length))
                        {
                            title = prefix;

                            title += part1.Substring(0, i);
                            title += "<";

                            int length2 = length - i;
                            for (int j = 0; j < length2; j++)
                            {
                                title += "?";
                            }
                            title += ">...";
                            m_titles.Add(title);
                        }
                        if (i < length)
                        {
                            int j;

                            for (j = i; j < length; j++)
                            {
                                if (part1[j] != '?')
                                {
                                    break;
                                }
                            }

                            // Only when at least one '?' follows position i and literal characters
                            // follow those marks.
                            if ((j != i) && (j < length))
                            {
                                title = String.Empty;

                                title = prefix;

                                title += "<";
                                for (i = 0; i < j; i++)
                                {
                                    title += "?";
                                }
                                title += ">";
                                title += part1.Substring(j);
                                title += "...";

                                m_titles.Add(title);
                            }
                        }
                    }
                }
                else if (PatternUtils.CompareNoCase(part1, "*") == 0)
                {
                    // A lone "*" group gives just prefix<*>....
                    if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                    {
                        return false;
                    }
                    title = prefix;
                    title += "<*>...";
                    m_titles.Add(title);
                }
                else if (part1.IndexOf("?") >= 0)
                {
                    // A group with '?' marks gives the group unchanged and a '*' generalisation:
                    // prefix "A" and group "??" give "A<??>..." and "A<*>...".
                    if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                    {
                        return false;
                    }

                    title = prefix;
                    title += "<";
                    title += part1;
                    title += ">...";
                    m_titles.Add(title);

                    title = String.Empty;
                    title = prefix;
                    title += "<*>...";
                    m_titles.Add(title);
                }
                else
                {
                    // Literal group: end and begin are its last and first characters, taken before
                    // any trimming below.
                    string end = part1.Substring(part1.Length - 1);
                    string begin = part1.Substring(0, 1);

                    int i;
                    int length = part1.Length;
                    string pref = String.Empty;

                    // A "*" prefix absorbs the group's first character into pref and shortens the
                    // group, so a one-character group becomes empty and is refused. Example:
                    // prefix "*" and group "ABC" give pref "*A", group "BC" and length 2.
                    if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                    {
                        pref = "*";
                        pref += begin;
                        length--;
                        part1 = part1.Substring(1);
                        if ((length <= 0) || String.IsNullOrEmpty(part1))
                        {
                            return false;
                        }
                    }
                    else if (!String.IsNullOrEmpty(prefix))
                    {
                        pref = prefix;
                    }

                    // Literal group "ABC" with no prefix yields "<*>C...", then "<*>BC..." (the
                    // group minus its first character), then "<???>...". With prefix "*" the same
                    // group yields "*A<*>C..." and "*A<??>...". The middle title is skipped there
                    // because pref is neither empty nor contains '?'.
                    title = String.Empty;
                    title = pref;
                    title += "<*>";
                    title += end;
                    title += "...";
                    m_titles.Add(title);
                    if (part1.Length > 1)
                    {
                        if (String.IsNullOrEmpty(pref) || (pref.IndexOf("?") >= 0))
                        {
                            title = String.Empty;
                            title = pref;
                            title += "<*>";
                            title += part1.Substring(1);
                            title += "...";
                            m_titles.Add(title);
                        }
                    }

                    title = String.Empty;
                    title = pref;
                    title += "<";
                    for (i = 0; i < length; i++)
                    {
                        title += "?";
                    }
                    title += ">...";
                    m_titles.Add(title);
                }
            }
            else if (size == 2)
            {
                // Two parts: the second part becomes literal text after the group, alone or cut to
                // its first character, or is pulled inside the group. Example with group "*|ab":
                // "<*>ab...", "<*>a...", "<*ab>...". The first-character variant is added only
                // when the second part is longer than one character.
                if (PatternUtils.CompareNoCase(part1, "*") == 0)
                {
                    if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                    {
                        return false;
                    }

                    title = prefix;
                    title += "<*>";
                    title += parts[1];
                    title += "...";
                    m_titles.Add(title);

                    if (parts[1].Length > 1)
                    {
                        title = String.Empty;
                        title = prefix;
                        title += "<*>";
                        title += parts[1].Substring(0, 1);
                        title += "...";
                        m_titles.Add(title);
                    }

                    title = String.Empty;
                    title = prefix;
                    title += "<*";
                    title += parts[1];
                    title += ">...";
                    m_titles.Add(title);
                }
                else if (part1.IndexOf("?") >= 0)
                {
                    // A '?' first part gets the same three '*' titles plus three that keep its
                    // marks. Group "??|ab" adds "<??>ab...", "<??>a..." and "<??ab>...".
                    if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                    {
                        return false;
                    }

                    title = prefix;
                    title += "<*>";
                    title += parts[1];
                    title += "...";
                    m_titles.Add(title);

                    if (parts[1].Length > 1)
                    {
                        title = String.Empty;
                        title = prefix;
                        title += "<*>";
                        title += parts[1].Substring(0, 1);
                        title += "...";
                        m_titles.Add(title);
                    }

                    title = String.Empty;
                    title = prefix;
                    title += "<*";
                    title += parts[1];
                    title += ">...";
                    m_titles.Add(title);

                    title = String.Empty;
                    title = prefix;
                    title += "<";
                    title += part1;
                    title += ">";
                    title += parts[1];
                    title += "...";
                    m_titles.Add(title);

                    if (parts[1].Length > 1)
                    {
                        title = String.Empty;
                        title = prefix;
                        title += "<";
                        title += part1;
                        title += ">";
                        title += parts[1].Substring(0, 1);
                        title += "...";
                        m_titles.Add(title);
                    }

                    title = String.Empty;
                    title = prefix;
                    title += "<";
                    title += part1;
                    title += parts[1];
                    title += ">...";
                    m_titles.Add(title);
                }
                else
                {
                    // Literal first part: "x|ab" gives "x<ab>..." and "<xab>...".
                    title = prefix;
                    title += part1;
                    title += "<";
                    title += parts[1];
                    title += ">...";
                    m_titles.Add(title);

                    title = String.Empty;
                    title = prefix;
                    title += "<";
                    title += part1;
                    title += parts[1];
                    title += ">...";
                    m_titles.Add(title);
                }
            }
            else // size > 2
            {
                // Three parts with a wildcard first part: the titles follow the two-part branch,
                // and one extra title also pulls the third part inside the group.
                if ((PatternUtils.CompareNoCase(part1, "*") == 0) || (part1.IndexOf("?") >= 0))
                {
                    if (PatternUtils.CompareNoCase(part1, "*") == 0)
                    {
                        if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                        {
                            return false;
                        }

                        title = prefix;
                        title += "<*>";
                        title += parts[1];
                        title += "...";
                        m_titles.Add(title);

                        if (parts[1].Length > 1)
                        {
                            title = String.Empty;
                            title = prefix;
                            title += "<*>";
                            title += parts[1].Substring(0, 1);
                            title += "...";
                            m_titles.Add(title);
                        }

                        title = String.Empty;
                        title = prefix;
                        title += "<*";
                        title += parts[1];
                        title += ">...";
                        m_titles.Add(title);

                        // Skipped when the third part is "*", so group "*|ab|*" yields only
                        // "<*>ab...", "<*>a..." and "<*ab>...".
                        if (PatternUtils.CompareNoCase(parts[2], "*") != 0)
                        {
                            title = String.Empty;
                            title = prefix;
                            title += "<*";
                            title += parts[1];
                            title += parts[2];
                            title += ">...";
                            m_titles.Add(title);
                        }
                    }
                    else if (part1.IndexOf("?") >= 0)
                    {
                        if (PatternUtils.CompareNoCase(prefix, "*") == 0)
                        {
                            return false;
                        }

                        title = prefix;
                        title += "<*>";
                        title += parts[1];
                        title += "...";
                        m_titles.Add(title);

                        if (parts[1].Length > 1)
                        {
                            title = String.Empty;
                            title = prefix;
                            title += "<*>";
                            title += parts[1].Substring(0, 1);
                            title += "...";
                            m_titles.Add(title);
                        }

                        title = String.Empty;
                        title = prefix;
                        title += "<*";
                        title += parts[1];
                        title += ">...";
                        m_titles.Add(title);

                        if (PatternUtils.CompareNoCase(parts[2], "*") != 0)
                        {
                            title = String.Empty;
                            title = prefix;
                            title += "<*";
                            title += parts[1];
                            title += parts[2];
                            title += ">...";
                            m_titles.Add(title);
                        }

                        title = String.Empty;
                        title = prefix;
                        title += "<";
                        title += part1;
                        title += ">";
                        title += parts[1];
                        title += "...";
                        m_titles.Add(title);

                        if (parts[1].Length > 1)
                        {
                            title = String.Empty;
                            title = prefix;
                            title += "<";
                            title += part1;
                            title += ">";
                            title += parts[1].Substring(0, 1);
                            title += "...";
                            m_titles.Add(title);
                        }

                        title = String.Empty;
                        title = prefix;
                        title += "<";
                        title += part1;
                        title += parts[1];
                        title += ">...";
                        m_titles.Add(title);

                        if (PatternUtils.CompareNoCase(parts[2], "*") != 0)
                        {
                            title = String.Empty;
                            title = prefix;
                            title += "<";
                            title += part1;
                            title += parts[1];
                            title += parts[2];
                            title += ">...";
                            m_titles.Add(title);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Literal first part. With no prefix, extra titles come first. A "*" middle
                    // part gives "<*>" followed by the third part. A middle part containing '?'
                    // gives one '?' per character of the first two parts: "AB|??|cd" gives
                    // "<????>cd..." and "<????>c...".
                    if (String.IsNullOrEmpty(prefix))
                    {
                        if (PatternUtils.CompareNoCase(parts[1], "*") == 0)
                        {
                            title = "<*>";
                            title += parts[2];
                            title += "...";
                            m_titles.Add(title);

                            if (parts[2].Length > 1)
                            {
                                title = String.Empty;
                                title = prefix;
                                title += "<*>";
                                title += parts[2].Substring(0, 1);
                                title += "...";
                                m_titles.Add(title);
                            }
                        }
                        else if ((PatternUtils.CompareNoCase(part1, "*") != 0) && (PatternUtils.FindNoCase(parts[1], "?", 0) >= 0))
                        {
                            int i;

                            int length = part1.Length + parts[1].Length;
                            if (length <= 0)
                            {
                                return false;
                            }

                            title = "<";
                            for (i = 0; i < length; i++)
                            {
                                title += "?";
                            }
                            title += ">";
                            title += parts[2];
                            title += "...";
                            m_titles.Add(title);

                            if (parts[2].Length > 1)
                            {
                                title = String.Empty;
                                title = "<";
                                for (i = 0; i < length; i++)
                                {
                                    title += "?";
                                }
                                title += ">";
                                title += parts[2].Substring(0, 1);
                                title += "...";
                                m_titles.Add(title);
                            }
                        }
                    }

                    // Full pattern
                    title = String.Empty;
                    // Full titles for "AB|??|cd" with no prefix: "AB<??>cd...", "AB<??>c...",
                    // "<AB??>cd...", "<AB??>c...", "<AB??cd>..." and "AB<??cd>...". The variants
                    // that keep only the first character of the third part need that part to be
                    // longer than one character.
                    title = prefix;
                    title += part1;
                    title += "<";
                    title += parts[1];
                    title += ">";
                    title += parts[2];
                    title += "...";
                    m_titles.Add(title);

                    if (parts[2].Length > 1)
                    {
                        title = String.Empty;
                        title = prefix;
                        title += part1;
                        title += "<";
                        title += parts[1];
                        title += ">";
                        title += parts[2].Substring(0, 1);
                        title += "...";
                        m_titles.Add(title);
                    }

                    title = String.Empty;
                    title = prefix;
                    title += "<";
                    title += part1;
                    title += parts[1];
                    title += ">";
                    title += parts[2];
                    title += "...";
                    m_titles.Add(title);

                    if (parts[2].Length > 1)
                    {
                        title = String.Empty;
                        title = prefix;
                        title += "<";
                        title += part1;
                        title += parts[1];
                        title += ">";
                        title += parts[2].Substring(0, 1);
                        title += "...";
                        m_titles.Add(title);
                    }

                    title = String.Empty;
                    title = prefix;
                    title += "<";
                    title += part1;
                    title += parts[1];
                    title += parts[2];
                    title += ">...";
                    m_titles.Add(title);

                    // Complete filter
                    title = String.Empty;
                    title = prefix;
                    title += part1;
                    title += "<";
                    title += parts[1];
                    title += parts[2];
                    title += ">...";
                    m_titles.Add(title);
                }
            }

            // Check titles
            int titles = m_titles.Count;
            if (titles <= 0)
            {
                return false;
            }

            // Manual mode removes every title in the list, including any left from earlier calls,
            // and keeps only "-custom-", preselected at index 0. The first entry must still be
            // non-empty for the fill to count as valid.
            if (m_manuel)
            {
                if (String.IsNullOrEmpty(m_titles[0]))
                {
                    return false;
                }

                for (int i = 0; i < titles; i++)
                {
                    m_titles.RemoveAt(0);
                }

                m_titles.Add("-custom-");
                m_preferedTitles = 0;
            }
            else
            {
                // Non-manual: "-custom-" is appended after the generated titles. Its index is kept
                // as the preference when CustomColor is set.
                m_titles.Add("-custom-");

                int prefered = m_titles.Count - 1;
                // Without custom colours, oldSel is looked up case-insensitively among the titles
                // before "-custom-". No match, or an empty oldSel, selects index 0. Example: with
                // "<*>C...", "<*>BC...", "<???>...", "-custom-" and oldSel "<???>...", the
                // preferred index is 2.
                if (!_data.CustomColor || (prefered == -1))
                {
                    if (String.IsNullOrEmpty(oldSel))
                    {
                        prefered = 0;
                    }
                    else
                    {
                        for (prefered = 0; prefered < titles; prefered++)
                        {
                            string title_i = m_titles[prefered];

                            if (PatternUtils.CompareNoCase(oldSel, title_i) == 0)
                            {
                                break;
                            }
                        }
                        if (prefered >= titles)
                        {
                            prefered = 0;
                        }
                    }
                }

                m_preferedTitles = prefered;
            }

            return true;
        }

        /// <summary>
        /// Turns the colour checkbox off. RefreshColorExample then clears m_example because
        /// ColorsChk is false.
        /// </summary>
        private void EmptyColors()
        {
            _data.ColorsChk = false;

            RefreshColorExample(false);
        }

        /// <summary>
        /// Rebuilds m_example and its highlight from m_desc[m_descCurrent]. The description's '|'
        /// parts are joined, each with a trailing ':' removed. An empty part, an empty description
        /// or an invalid zone leaves the example empty. Fixed data shows the text from m_min on
        /// behind "..."; other data shows all of it and highlights the part at m_descPart. Some
        /// early exits return without calling RefreshTestTree even when refreshTest is true.
        /// </summary>
        private void RefreshColorExample(bool refreshTest)
        {
            if (!_data.ColorsChk)
            {
                m_example = String.Empty;
                if (refreshTest)
                {
                    RefreshTestTree();
                }
                return;
            }

            // Non-fixed manual mode has no example to show.
            if (!_data.Fixed)
            {
                if (m_manuel)
                {
                    m_example = String.Empty;
                    if (refreshTest)
                    {
                        RefreshTestTree();
                    }
                    return;
                }
            }

            int size = m_desc.Count;
            if (size <= 0)
            {
                m_example = String.Empty;
                return;
            }

            // Wraps the index to the last description when it is negative and to the first when it
            // is past the end.
            if (m_descCurrent < 0)
            {
                m_descCurrent = size - 1;
            }
            else
            {
                if (m_descCurrent >= size)
                {
                    m_descCurrent = 0;
                }
            }

            int m_exampleSelect_start, exampleSelect_end;
            string exampleSelect;
            string exampleNext;

            // Check selected description
            string desc = m_desc[m_descCurrent];

            // Starts as an empty list so that an empty description, which skips GetParts, yields
            // zero parts and an empty example.
            List<string> parts = new List<string>();

            if (!String.IsNullOrEmpty(desc) && !PatternUtils.GetParts('|', desc, out parts))
            {
                parts.Clear();
            }

            int sizepart = parts.Count;
            if (sizepart <= 0)
            {
                m_example = String.Empty;
                return;
            }

            desc = String.Empty;

            // Fixed data needs a valid zone from FillColors or a Rewrite method, so the default
            // bounds 0 and -1 end here with no example.
            if (_data.Fixed)
            {
                if (m_max < m_min)
                {
                    m_example = String.Empty;
                    return;
                }

                for (int i = 0; i < sizepart; i++)
                {
                    exampleNext = parts[i];
                    int length = exampleNext.Length;
                    if ((length <= 0) || String.IsNullOrEmpty(exampleNext))
                    {
                        m_example = String.Empty;
                        return;
                    }
                    // A part ending in ':' loses only that final colon, so "AB:" contributes "AB".
                    if (exampleNext[length - 1] == ':')
                    {
                        desc += exampleNext.Substring(0, length - 1);
                    }
                    else
                    {
                        desc += exampleNext;
                    }
                }

                // Example: description "AB:|CDEF" joins to "ABCDEF". With m_min 2 the example is
                // "...CDEF", and Position 3 gives a highlight start of 3 - 2 + 3 = 4, which is the
                // 'D' in both strings.
                exampleNext = desc.Substring(m_min);
                if (String.IsNullOrEmpty(exampleNext))
                {
                    m_example = String.Empty;
                    return;
                }
                desc = "...";
                desc += exampleNext;
                exampleNext = String.Empty;

                // The + 3 accounts for the "..." prefix added just above.
                m_exampleSelect_start = _data.Position - m_min + 3;
                exampleSelect_end = _data.Length;
            }
            else
            {
                // The colour part index from FillColors must exist in this description.
                if (m_descPart >= sizepart)
                {
                    m_example = String.Empty;
                    return;
                }

                for (int i = 0; i < m_descPart; i++)
                {
                    exampleNext = parts[i];
                    int length = exampleNext.Length;
                    if ((length <= 0) || String.IsNullOrEmpty(exampleNext))
                    {
                        m_example = String.Empty;
                        return;
                    }
                    if (exampleNext[length - 1] == ':')
                    {
                        desc += exampleNext.Substring(0, length - 1);
                    }
                    else
                    {
                        desc += exampleNext;
                    }
                }

                // The highlight starts after the joined parts that come before the selected one.
                // The selected part is appended unchanged, keeping any trailing ':'. For
                // "title:|Cyan|.ext:" with m_descPart 1 the example is "titleCyan.ext", with start
                // 5 and length 4.
                exampleSelect = desc;
                m_exampleSelect_start = exampleSelect.Length;

                exampleSelect = parts[m_descPart];
                exampleSelect_end = exampleSelect.Length;

                desc += parts[m_descPart]; // selected zone

                for (int i = m_descPart + 1; i < sizepart; i++)
                {
                    exampleNext = parts[i];
                    int length = exampleNext.Length;
                    if ((length <= 0) || String.IsNullOrEmpty(exampleNext))
                    {
                        m_example = String.Empty;
                        return;
                    }
                    if (exampleNext[length - 1] == ':')
                    {
                        desc += exampleNext.Substring(0, length - 1);
                    }
                    else
                    {
                        desc += exampleNext;
                    }
                }

                parts.Clear();
            }

            exampleSelect = desc;

            desc = String.Empty;

            // Selection values change only on a successful build; every early exit keeps the
            // previous ones while emptying m_example.
            m_example = exampleSelect;
            m_exampleSelectionStart = m_exampleSelect_start;
            m_exampleSelectionEnd = exampleSelect_end;

            if (refreshTest)
            {
                RefreshTestTree();
            }
        }

        #endregion Pattern

        #region Tree Test
        private void RefreshTestTree()
        {
        }

        #endregion Tree Test
        #region AutoDetect

        /// <summary>
        /// Returns the part index, within pattern, of the first entry of colors, in list order,
        /// that appears among pattern's '|' parts (compared with PatternUtils.FindNoCase). It
        /// returns -1 if no colour is found or either list is empty. The first colour found wins,
        /// even if another colour sits at an earlier part.
        /// </summary>
        private int FindColor(string pattern, List<string> colors)
        {
            List<string> parts;
            if (!PatternUtils.GetParts('|', pattern, out parts))
            {
                parts.Clear();
            }
            int length = parts.Count;
            int length_col = colors.Count;
            if (length <= 0 || length_col <= 0)
            {
                return -1;
            }

            for (int i = 0; i < length_col; i++)
            {
                int pos;
                string col = colors[i];
                pos = PatternUtils.FindNoCase(parts, col, 0);
                if (pos >= 0)
                {
                    return pos;
                }
            }
            return -1;
        }
        #endregion AutoDetect

        /// <summary>
        /// Create a new pattern from the Wizard perspective
        /// </summary>
        /// <param name="colors"></param>
        /// <param name="colorsIndex"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public string RewriteColorPattern(List<string> colors, List<int> colorsIndex, string title)
        {
            // Turns a chosen title back into pattern text and rebuilds m_desc from scratch. A
            // trailing "..." is dropped first, but only when it is not at index 0. Fixed data
            // returns that trimmed title, stores one description and sets the zone bounds.
            // Non-fixed data flattens the title's brackets and returns a new "<...>:colours:<.>*"
            // pattern, with one description per colour that passes the index check.
            string desc;
            string str = String.Empty;

            int pos;

            int i;

            string ttl = title;

            // Remove ...
            pos = ttl.LastIndexOf("...");
            // Cuts at the last "...", so "AB...CD..." keeps "AB...CD".
            if (pos > 0)
            {
                ttl = ttl.Substring(0, pos);
            }

            // Clears the list shared with the caller and with FillOne; RefreshColorExample will
            // show the new entries.
            m_desc.Clear();

            if (_data.Fixed)
            {
                // Fixed: title "AB<????>CD*..." becomes the description "AB|????:|CD". m_min is 6
                // (2 prefix plus 4 group characters) and m_max is 6 + 2 = 8. The '*' and anything
                // after it are dropped.
                desc = ttl;
                pos = desc.IndexOf("<");
                int min = 0;
                if (pos > 0)
                {
                    min += pos;
                    str += desc.Substring(0, pos);
                    str += "|";
                }
                if (pos >= 0)
                {
                    desc = desc.Substring(pos + 1);
                }
                // Without '>', the rest of the title counts as the group, and Math.Min below keeps
                // the next Substring at the end of the string.
                pos = desc.IndexOf(">");
                if (pos < 0)
                {
                    pos = desc.Length;
                }
                if (pos > 0)
                {
                    min += pos;
                    str += desc.Substring(0, pos);
                    str += ":";
                }
                if (pos >= 0)
                {
                    // The text after the group, cut at its first '*', becomes the last description
                    // part and sets the zone width.
                    desc = desc.Substring(Math.Min(pos + 1, desc.Length));
                }
                pos = desc.IndexOf("*");
                if (pos >= 0)
                {
                    desc = desc.Substring(0, pos);
                }
                if (!String.IsNullOrEmpty(desc))
                {
                    str += "|";
                    str += desc;
                }
                m_desc.Add(str);

                m_min = min;
                m_max = min + desc.Length;
                // Same clamping as FillColors, but against this m_max, which is min plus the tail
                // length.
                if (_data.Position < m_min)
                {
                    _data.Position = m_min;
                }
                if (_data.Position > m_max)
                {
                    _data.Position = m_max;
                }

                if (_data.Length <= 0)
                {
                    _data.Length = 3;
                }

                if ((_data.Position + _data.Length - 1) > m_max)
                {
                    _data.Length = m_max - _data.Position + 1;
                }
            }
            else
            {
                string desc2;
                string descPrefix = String.Empty;

                // Manage prefix
                desc = ttl;
                // Non-fixed: the first '<' and the next '>' are removed, so the title trimmed to
                // "<*>" flattens to "*" before the pattern is rebuilt.
                pos = desc.IndexOf("<");
                if (pos >= 0)
                {
                    str = desc.Substring(0, pos);
                    desc = desc.Substring(pos + 1);
                }
                pos = desc.IndexOf(">");
                if (pos >= 0)
                {
                    str += desc.Substring(0, pos);
                    desc = desc.Substring(pos + 1);
                }
                str += desc;
                desc = str;

                // Manage pattern
                str = "<";
                // Text before '*' goes into the title group and '*' closes it. descPrefix builds the
                // readable description with "title" in place of the wildcard.
                pos = desc.IndexOf("*");
                if (pos > 0)
                {
                    str += desc.Substring(0, pos);
                    descPrefix += desc.Substring(0, pos);
                    str += "|";
                }
                if (pos >= 0)
                {
                    str += "*";
                    descPrefix += "title";
                    desc = desc.Substring(pos + 1);
                }

                // Add prefix
                if ((str.Length > 0) && !String.IsNullOrEmpty(desc))
                {
                    // Text after the '*' is placed after ">:" ahead of the colours. A '|' closes
                    // the group first unless the group already ends with one.
                    if (str[str.Length - 1] != '|')
                    {
                        str += "|";
                    }
                    str += ">:";
                    descPrefix += ":|";
                    str += desc;
                    descPrefix += desc;
                }
                else
                {
                    // Nothing followed the '*': the pattern so far is "<*>:" and the description
                    // prefix is "title:|".
                    str += ">:";
                    descPrefix += ":|";
                }

                bool bln = false;
                int length = colors.Count;
                // Only entries whose ColorsIndex equals PatternUtils.QUARORIO_PATTERNWIZ_CMYK and
                // whose '|' is past index 0 contribute, and the text after '|' is the colour name.
                // Names are joined with '|', and each one also yields a description with the
                // colour as its own part.
                for (i = 0; i < length; i++)
                {
                    desc = colors[i];
                    pos = desc.IndexOf("|");
                    if ((pos > 0) && (colorsIndex[i] == PatternUtils.QUARORIO_PATTERNWIZ_CMYK))
                    {
                        desc = desc.Substring(pos + 1);
                    }
                    else
                    {
                        desc = String.Empty;
                    }

                    if (!String.IsNullOrEmpty(desc))
                    {
                        if (bln)
                        {
                            str += "|";
                        }
                        bln = true;
                        str += desc;

                        desc2 = descPrefix;
                        desc2 += desc;
                        desc2 += "|.ext:";

                        m_desc.Add(desc2);
                    }
                }

                // With four entries named Cyan, Magenta, Yellow and Black that pass the check
                // above and the title "<*>...", this yields "<*>:Cyan|Magenta|Yellow|Black:<.>*"
                // and descriptions such as "title:|Cyan|.ext:", the same template FillOne
                // installs.
                str += ":<.>*";
                ttl = str;
            }

            return ttl;
        }

        public string RewriteReadableColorPattern(List<string> colors, List<int> colorsIndex, string title)
        {
            // Same parsing as RewriteColorPattern, but the output is a readable form without the
            // ':' separators. Fixed title "AB<????>CD*..." gives the description "AB|????:CD" and
            // the same zone bounds and clamping. A non-fixed "<*>..." with four colours gives
            // "<*>Cyan|Magenta|Yellow|Black.*" and descriptions such as "titleCyan|.ext:".
            string desc;
            string str = String.Empty;

            int pos;

            int i;

            string ttl = title;

            // Remove ...
            pos = ttl.LastIndexOf("...");
            if (pos > 0)
            {
                ttl = ttl.Substring(0, pos);
            }

            m_desc.Clear();
            if (_data.Fixed)
            {
                desc = ttl;
                pos = desc.IndexOf("<");
                int min = 0;
                if (pos > 0)
                {
                    min += pos;
                    str += desc.Substring(0, pos);
                    str += "|";
                }
                if (pos >= 0)
                {
                    desc = desc.Substring(pos + 1);
                }
                pos = desc.IndexOf(">");
                if (pos < 0)
                {
                    pos = desc.Length;
                }
                if (pos > 0)
                {
                    min += pos;
                    str += desc.Substring(0, pos);
                    str += ":";
                }
                if (pos >= 0)
                {
                    desc = desc.Substring(Math.Min(pos + 1, desc.Length));
                }
                pos = desc.IndexOf("*");
                if (pos >= 0)
                {
                    desc = desc.Substring(0, pos);
                }
                // Unlike RewriteColorPattern, no '|' separates the tail from the group text in the
                // description.
                if (!String.IsNullOrEmpty(desc))
                {
                    str += desc;
                }
                m_desc.Add(str);

                m_min = min;
                m_max = min + desc.Length;
                if (_data.Position < m_min)
                {
                    _data.Position = m_min;
                }
                if (_data.Position > m_max)
                {
                    _data.Position = m_max;
                }

                if (_data.Length <= 0)
                {
                    _data.Length = 3;
                }

                if ((_data.Position + _data.Length - 1) > m_max)
                {
                    _data.Length = m_max - _data.Position + 1;
                }
            }
            else
            {
                string desc2;
                string descPrefix = String.Empty;

                // Manage prefix
                desc = ttl;
                pos = desc.IndexOf("<");
                if (pos >= 0)
                {
                    str = desc.Substring(0, pos);
                    desc = desc.Substring(pos + 1);
                }
                pos = desc.IndexOf(">");
                if (pos >= 0)
                {
                    str += desc.Substring(0, pos);
                    desc = desc.Substring(pos + 1);
                }
                str += desc;
                desc = str;

                // Manage pattern
                str = "<";
                pos = desc.IndexOf("*");
                if (pos > 0)
                {
                    str += desc.Substring(0, pos);
                    descPrefix += desc.Substring(0, pos);
                }
                if (pos >= 0)
                {
                    str += "*";
                    descPrefix += "title";
                    desc = desc.Substring(pos + 1);
                }

                // Leading '?' characters after the '*' stay inside the group and the description
                // prefix, taken one at a time. "*??x" gives "<*??>x".
                pos = desc.IndexOf("?");
                while (pos == 0)
                {
                    str += desc.Substring(0, 1);
                    descPrefix += desc.Substring(0, 1);
                    desc = desc.Substring(1);
                    pos = desc.IndexOf("?");
                }

                // Add prefix
                if ((str.Length > 0) && !String.IsNullOrEmpty(desc))
                {
                    str += ">";
                    str += desc;
                    descPrefix += desc;
                }
                else
                {
                    str += ">";
                }

                bool bln = false;
                int length = colors.Count;
                for (i = 0; i < length; i++)
                {
                    desc = colors[i];
                    pos = desc.IndexOf("|");
                    if ((pos > 0) && (colorsIndex[i] == PatternUtils.QUARORIO_PATTERNWIZ_CMYK))
                    {
                        desc = desc.Substring(pos + 1);
                    }
                    else
                    {
                        desc = String.Empty;
                    }

                    if (!String.IsNullOrEmpty(desc))
                    {
                        if (bln)
                        {
                            str += "|";
                        }
                        bln = true;
                        str += desc;

                        desc2 = descPrefix;
                        desc2 += desc;
                        desc2 += "|.ext:";

                        m_desc.Add(desc2);
                    }
                }

                // The pattern ends with ".*" instead of ":<.>*".
                str += ".*";
                ttl = str;
            }

            return ttl;
        }

        private string RewriteCtLwPattern(string title)
        {
            // Flattens the title's brackets like the other rewrites, then builds a single '<...>*'
            // pattern whose group ends in '.'. It clears m_desc without adding new descriptions.
            // Example: "<*>C..." gives "<*|C.>*".
            string desc;
            string str = String.Empty;

            int pos;

            string ttl = title;

            // Remove ...
            pos = ttl.LastIndexOf("...");
            if (pos > 0)
            {
                ttl = ttl.Substring(0, pos);
            }

            m_desc.Clear();

            // Manage prefix
            desc = ttl;
            pos = desc.IndexOf("<");
            if (pos >= 0)
            {
                str = desc.Substring(0, pos);
                desc = desc.Substring(pos + 1);
            }
            pos = desc.IndexOf(">");
            if (pos >= 0)
            {
                str += desc.Substring(0, pos);
                desc = desc.Substring(pos + 1);
            }
            str += desc;
            desc = str;

            // Manage pattern
            str = "<";
            pos = desc.IndexOf("*");
            if (pos > 0)
            {
                str += desc.Substring(pos);
                str += "|";
            }
            if (pos >= 0)
            {
                str += "*";
                desc = desc.Substring(pos + 1);
            }

            // Add prefix
            if ((str.Length > 0) && !String.IsNullOrEmpty(desc))
            {
                if (str[str.Length - 1] != '|')
                {
                    str += "|";
                }
                str += desc;
            }

            // A '.' is appended only when the group text does not already end with one, so "<*|C."
            // is not doubled.
            if ((str.Length > 0) && (str[str.Length - 1] != '.'))
            {
                str += ".";
            }
            str += ">*";
            ttl = str;


            return ttl;
        }

        /// <summary>
        /// Fill the <see cref="PatternData"/> class for a complete pattern
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="title"></param>
        /// <param name="length"></param>
        /// <param name="colors"></param>
        /// <param name="colorsIndex"></param>
        /// <returns></returns>
        public bool GetColorXML(PatternData pData, string title, int length, List<string> colors, List<int> colorsIndex)
        {
            // Rebuilds pData.Parts from the text after m_pattern's first '>' plus the given title.
            // Fixed data builds '?' runs around the selected zone and adds CMYK parts and a
            // channel part. Non-fixed data splits that text at ':' into a leading text, a colour
            // list and a tail, then adds CMYK, spot and channel parts, or one plain part. It
            // returns false on any inconsistency, sometimes after parts were already added. A null
            // pData or an empty title fails before Parts is cleared.
            if ((pData == null) || String.IsNullOrEmpty(title))
            {
                return false;
            }

            // Existing parts are dropped before any check, so a failure below can leave Parts
            // empty or holding only some of the new parts.
            pData.Parts.Clear();

            PartTypes type = PartTypes.ALLCHANNELS;
            PartChannels channels = PartChannels.DEFAULT;
            string value = String.Empty;
            string str = String.Empty;
            string pattern, strtmp, end, dbl;
            string cr = String.Empty;
            string type2 = "L1";

            // Pattern
            pattern = m_pattern;
            // For the default colour template this leaves ":Cyan|Magenta|Yellow|Black:<.>*".
            int pos = pattern.IndexOf(">");
            if (pos >= 0)
            {
                pattern = pattern.Substring(pos + 1);
            }
            else
            {
                pattern = String.Empty;
            }
            if (String.IsNullOrEmpty(pattern))
            {
                return false;
            }

            pos = pattern.IndexOf(":");

            if (_data.Fixed)
            {
                // Fixed patterns must have no ':' after the group and need a positive title
                // length.
                if ((pos >= 0) || (length <= 0))
                {
                    return false;
                }

                // len counts the tail's real characters, skipping '*', ':', '<', '>' and '|'. For
                // "????????" it is 8.
                int len = GetStringLength(pattern);
                if (len <= 0)
                {
                    return false;
                }
                bool overf = false;
                // A '*' is allowed only as the final character, where it marks open-ended text
                // (overf). Anywhere else the pattern is refused.
                pos = pattern.IndexOf("*");
                if (pos == pattern.Length - 1)
                {
                    overf = true;
                }
                else
                {
                    if (pos >= 0)
                    {
                        return false;
                    }
                }

                // With colours checked, the zone bounds from FillColors or a Rewrite method must
                // still hold, and the selection must fit inside the title-plus-tail span of length
                // + len characters.
                if (_data.ColorsChk)
                {
                    // Check position and length
                    if (
                     (m_max < m_min) ||
                     (_data.Position < m_min) ||
                     (_data.Position > m_max) ||
                     ((_data.Position + _data.Length - 1) > m_max) ||
                     (_data.Length <= 0))
                    {
                        return false;
                    }

                    // Position is counted from the start of the title, so it must not fall inside
                    // the title's own length characters.
                    if ((_data.Position < length) || ((_data.Position + _data.Length) > (length + len)))
                    {
                        return false;
                    }
                    // We check where begins our pattern
                    strtmp = title;
                    // Pads the title with '?' marks up to the selection and pads after it to the
                    // end of the span. Example: length 4, len 8, Position 6 and Length 3 give 6 -
                    // 4 = 2 marks before and 4 + 8 - 6 - 3 = 3 after, covering all 12 characters.
                    int lo = _data.Position - length;
                    for (int i = 0; i < lo; i++)
                    {
                        strtmp += "?";
                    }
                    end = String.Empty;
                    lo = length + len - _data.Position - _data.Length;
                    for (int i = 0; i < lo; i++)
                    {
                        end += "?";
                    }
                    if (overf)
                    {
                        end += "*";
                    }

                    // CMYK parts use the fixed width _data.Length, so only wildcard-free values of
                    // exactly that width are emitted.
                    if (!GetColorXMLCMYK(pData, colors, colorsIndex, strtmp, end, _data.Length))
                    {
                        return false;
                    }

                    type = PartTypes.CUSTOM;
                    // An index 0 entry named "*" may give the channel part a literal head: its
                    // value up to the first '?' is used when it is shorter than Length, and
                    // check_cur becomes the remaining width. Example: value "AB??" with Length 3
                    // gives head "AB" and width 1. A value with '*', or a head as long as Length,
                    // falls back to the plain form. A value with neither '*' nor '?' fails.
                    string name_cur = "*";
                    int check_cur = CheckColor(0, name_cur, colors, colorsIndex);
                    if (check_cur >= 0)
                    {
                        value = colors[check_cur];
                        pos = value.IndexOf("|");
                        if (pos < 0)
                        {
                            value = String.Empty;
                        }
                        else
                        {
                            value = value.Substring(pos + 1);
                        }
                        if (String.IsNullOrEmpty(value))
                        {
                            return false;
                        }
                        pos = value.IndexOf("*");
                        if (pos < 0)
                        {
                            pos = value.IndexOf("?");
                            if (pos < 0)
                            {
                                return false;
                            }
                            value = value.Substring(0, pos);
                            pos = value.Length;
                            if (pos >= _data.Length)
                            {
                                check_cur = -1;
                            }
                            else
                            {
                                check_cur = _data.Length - pos;
                            }
                        }
                        else
                        {
                            check_cur = -1;
                        }
                    }

                    // Channel part with a head, for example title + "??" + "AB/L1:1/" + end, with
                    // the colour property "/L1/".
                    if (check_cur >= 0)
                    {
                        str = strtmp;
                        str += value;
                        str += "/";
                        str += type2;
                        str += ":";
                        dbl = check_cur.ToString();
                        str += dbl;
                        dbl = String.Empty;
                        str += "/";
                        name_cur = "/";
                        name_cur += type2;
                        name_cur += "/";
                        str += end;
                        value = String.Empty;

                        PatternPartData part = new PatternPartData();
                        part.Channels = channels;
                        part.Type = type;
                        part.Pattern = str;
                        PatternProperty prop = new PatternProperty();
                        prop.Name = "color";
                        prop.Value = name_cur;
                        part.Properties.Add(prop);
                        pData.Parts.Add(part);
                    }
                    else
                    {
                        // No usable head: the whole selection width goes into the marker, as in
                        // "/L1:3/".
                        str = strtmp;
                        str += "/";
                        str += type2;
                        str += ":";
                        dbl = _data.Length.ToString();
                        str += dbl;
                        dbl = String.Empty;
                        str += "/";
                        name_cur = "/";
                        name_cur += type2;
                        name_cur += "/";
                        str += end;
                        PatternPartData part = new PatternPartData();
                        part.Channels = channels;
                        part.Type = type;
                        part.Pattern = str;
                        PatternProperty prop = new PatternProperty();
                        prop.Name = "color";
                        prop.Value = name_cur;
                        part.Properties.Add(prop);
                        pData.Parts.Add(part);
                    }
                }
                else
                {
                    // Colours off: one CUSTOM part made of the title and len '?' marks, plus '*'
                    // when the tail was open-ended. It carries no colour property.
                    strtmp = title;
                    for (int i = 0; i < len; i++)
                    {
                        strtmp += "?";
                    }
                    if (overf)
                    {
                        strtmp += "*";
                    }
                    if (String.IsNullOrEmpty(strtmp))
                    {
                        return false;
                    }
                    PatternPartData part = new PatternPartData();
                    part.Channels = channels;
                    part.Type = PartTypes.CUSTOM;
                    part.Pattern = strtmp;
                    pData.Parts.Add(part);
                }
            }
            else
            {
                // Non-fixed text without ':' is allowed only when colours are off. The whole text,
                // stripped of ':', '<', '>' and '|', becomes the leading text.
                if (pos < 0)
                {
                    if (_data.ColorsChk)
                    {
                        return false;
                    }
                    else
                    {
                        strtmp = GetStringConvert(pattern);
                        pattern = String.Empty;
                    }
                }
                else
                {
                    // Splits ":Cyan|Magenta|Yellow|Black:<.>*" into an empty leading text, cr
                    // "Cyan|Magenta|Yellow|Black", and the tail ".*" after GetStringConvert. A
                    // second ':' is required.
                    strtmp = GetStringConvert(pattern.Substring(0, pos));
                    pattern = pattern.Substring(pos + 1);
                    pos = pattern.IndexOf(":");
                    if (pos < 0)
                    {
                        return false;
                    }
                    cr = pattern.Substring(0, pos);
                    pattern = GetStringConvert(pattern.Substring(pos + 1));
                }

                // Colours checked: the pattern and the colours argument must both list colours.
                // CMYK parts are built with length 0, so no width check applies to their values.
                if (_data.ColorsChk)
                {
                    if (String.IsNullOrEmpty(cr))
                    {
                        return false;
                    }
                    str = title;
                    str += strtmp;

                    int size = colors.Count;
                    if (size <= 0)
                    {
                        return false;
                    }

                    strtmp = str;
                    str = String.Empty;

                    if (!GetColorXMLCMYK(pData, colors, colorsIndex, strtmp, pattern, 0))
                    {
                        return false;
                    }

                    // Spot parts use type BITONAL. An index 2 entry whose name compares equal to
                    // "PANTONE*" must have a value containing '*'. The text before it goes between
                    // the leading text and "/L1/", and the tail follows.
                    type = PartTypes.BITONAL;
                    string name_cur = "PANTONE*";
                    int check_cur = CheckColor(2, name_cur, colors, colorsIndex);
                    if (check_cur >= 0)
                    {
                        value = colors[check_cur];
                        pos = value.IndexOf("|");
                        if (pos < 0)
                        {
                            value = String.Empty;
                        }
                        else
                        {
                            value = value.Substring(pos + 1);
                        }
                        if (String.IsNullOrEmpty(value))
                        {
                            return false;
                        }
                        pos = value.IndexOf("*");
                        if (pos < 0)
                        {
                            return false;
                        }

                        str = strtmp;
                        str += value.Substring(0, pos);
                        str += "/";
                        str += type2;
                        str += "/";
                        str += pattern;
                        name_cur = "PANTONE/";
                        name_cur += type2;
                        name_cur += "/";
                        value = String.Empty;

                        PatternPartData part = new PatternPartData();
                        part.Channels = channels;
                        part.Type = type;
                        part.Pattern = str;
                        PatternProperty prop = new PatternProperty();
                        prop.Name = "color";
                        prop.Value = name_cur;
                        part.Properties.Add(prop);
                        pData.Parts.Add(part);
                    }

                    // Same for an index 3 entry named "HKS*". This part's colour property is also
                    // "PANTONE/L1/".
                    name_cur = "HKS*";
                    check_cur = CheckColor(3, name_cur, colors, colorsIndex);
                    if (check_cur >= 0)
                    {
                        value = colors[check_cur];
                        pos = value.IndexOf("|");
                        if (pos < 0)
                        {
                            value = String.Empty;
                        }
                        else
                        {
                            value = value.Substring(pos + 1);
                        }
                        if (String.IsNullOrEmpty(value))
                        {
                            return false;
                        }
                        pos = value.IndexOf("*");
                        if (pos < 0)
                        {
                            return false;
                        }

                        str = strtmp;
                        str += value.Substring(0, pos);
                        str += "/";
                        str += type2;
                        str += "/";
                        str += pattern;
                        name_cur = "PANTONE/";
                        name_cur += type2;
                        name_cur += "/";
                        value = String.Empty;

                        PatternPartData part = new PatternPartData();
                        part.Channels = channels;
                        part.Type = type;
                        part.Pattern = str;
                        PatternProperty prop = new PatternProperty();
                        prop.Name = "color";
                        prop.Value = name_cur;
                        part.Properties.Add(prop);
                        pData.Parts.Add(part);
                    }

                    // The index 0 "*" entry is required here. Its value is cut at the first '*',
                    // or, lacking one, at the first '?'. "Spot*" and "Spot??" both give title +
                    // leading text + "Spot/L1/" + tail.
                    name_cur = "*";
                    check_cur = CheckColor(0, name_cur, colors, colorsIndex);
                    if (check_cur >= 0)
                    {
                        value = colors[check_cur];
                        pos = value.IndexOf("|");
                        if (pos < 0)
                        {
                            value = String.Empty;
                        }
                        else
                        {
                            value = value.Substring(pos + 1);
                        }
                        if (String.IsNullOrEmpty(value))
                        {
                            return false;
                        }
                        pos = value.IndexOf("*");
                        if (pos < 0)
                        {
                            pos = value.IndexOf("?");
                            if (pos < 0)
                            {
                                return false;
                            }
                            value = value.Substring(0, pos);
                            value += "*";
                        }

                        str = strtmp;
                        str += value.Substring(0, pos);
                        str += "/";
                        str += type2;
                        str += "/";
                        str += pattern;
                        name_cur = "/";
                        name_cur += type2;
                        name_cur += "/";
                        value = String.Empty;

                        PatternPartData part = new PatternPartData();
                        part.Channels = channels;
                        part.Type = type;
                        part.Pattern = str;
                        PatternProperty prop = new PatternProperty();
                        prop.Name = "color";
                        prop.Value = name_cur;
                        part.Properties.Add(prop);
                        pData.Parts.Add(part);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Colours off: one CUSTOM part. If every colour in cr has the same length,
                    // that many '?' marks stand for the colour. Otherwise, or when cr is empty, a
                    // '*' is used unless the text already ends with one. Example: cr "AA|BB" adds
                    // "??", while "Cyan|Magenta" adds "*".
                    List<string> partBis = new List<string>();
                    str = title;
                    str += strtmp;
                    if (String.IsNullOrEmpty(str))
                    {
                        return false;
                    }

                    if (!String.IsNullOrEmpty(cr) && !PatternUtils.GetParts('|', cr, out partBis))
                    {
                        return false;
                    }
                    int sizebis = partBis.Count;
                    int max = 0;

                    // Search the max length pattern
                    if (sizebis > 0)
                    {
                        // A single differing length resets max to 0, which selects the '*' form.
                        max = partBis[0].Length;
                        int i;
                        for (i = 0; i < sizebis; i++)
                        {
                            if (partBis[i].Length != max)
                            {
                                break;
                            }
                        }
                        if (i < sizebis)
                        {
                            max = 0;
                        }
                    }
                    partBis.Clear();

                    if (max > 0)
                    {
                        for (int i = 0; i < max; i++)
                        {
                            str += "?";
                        }
                    }
                    else
                    {
                        if (str[str.Length - 1] != '*')
                        {
                            str += "*";
                        }
                    }

                    str += pattern;

                    PatternPartData part = new PatternPartData();
                    part.Channels = channels;
                    part.Type = PartTypes.CUSTOM;
                    part.Pattern = str;
                    pData.Parts.Add(part);
                }
            }

            return true;
        }

        private bool GetColorXMLCMYK(PatternData pData, List<string> colors, List<int> colorsIndex, string basee, string end, int length)
        {
            // Adds one ALLCHANNELS part per CMYK channel found in colors with index 1, in Cyan,
            // Magenta, Yellow, Black order. Each pattern is basee + value + end, and each part is
            // tagged with the channel name. A found entry with an empty value aborts with false
            // and leaves parts already added in place. A channel with no entry is skipped.
            if (pData == null)
            {
                return false;
            }

            PartTypes type = PartTypes.ALLCHANNELS;
            PartChannels channels = PartChannels.DEFAULT;

            string name_cur, value, strtmp;
            int pos;
            bool isvalid;

            name_cur = "Cyan";
            int check_cur = CheckColor(1, name_cur, colors, colorsIndex);

            // We check if our pattern is on Cyan Channel
            if (check_cur >= 0)
            {
                value = colors[check_cur];
                pos = value.IndexOf("|");
                if (pos < 0)
                {
                    value = String.Empty;
                }
                else
                {
                    value = value.Substring(pos + 1);
                }
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                isvalid = true;
                // When length is positive, a value with '*' or '?' or of another length is skipped
                // silently. With length 3, a Cyan value "012" gives basee + "012" + end, while
                // "01" or "0?2" adds nothing.
                if (length > 0)
                {
                    // Value must not have any wildcard
                    if ((value.IndexOf("*") >= 0) || (value.Length != length) || (value.IndexOf("?") >= 0))
                    {
                        isvalid = false;
                    }
                }

                if (isvalid)
                {
                    strtmp = basee;
                    strtmp += value;
                    strtmp += end;
                    value = String.Empty;

                    PatternPartData part = new PatternPartData();
                    part.Channels = channels;
                    part.Type = type;
                    part.Pattern = strtmp;
                    PatternProperty prop = new PatternProperty();
                    prop.Name = "color";
                    prop.Value = name_cur;
                    part.Properties.Add(prop);
                    pData.Parts.Add(part);
                }
            }
            name_cur = "Magenta";
            check_cur = CheckColor(1, name_cur, colors, colorsIndex);

            // We check if our pattern is on Magenta Channel
            if (check_cur >= 0)
            {
                value = colors[check_cur];
                pos = value.IndexOf("|");
                if (pos < 0)
                {
                    value = String.Empty;
                }
                else
                {
                    value = value.Substring(pos + 1);
                }
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                isvalid = true;
                if (length > 0)
                {
                    // Value must not have any wildcard
                    if ((value.IndexOf("*") >= 0) || (value.Length != length) || (value.IndexOf("?") >= 0))
                    {
                        isvalid = false;
                    }
                }

                if (isvalid)
                {
                    strtmp = basee;
                    strtmp += value;
                    strtmp += end;
                    value = String.Empty;

                    PatternPartData part = new PatternPartData();
                    part.Channels = channels;
                    part.Type = type;
                    part.Pattern = strtmp;
                    PatternProperty prop = new PatternProperty();
                    prop.Name = "color";
                    prop.Value = name_cur;
                    part.Properties.Add(prop);
                    pData.Parts.Add(part);
                }
            }
            name_cur = "Yellow";
            check_cur = CheckColor(1, name_cur, colors, colorsIndex);

            // We check if our pattern is on Yellow Channel
            if (check_cur >= 0)
            {
                value = colors[check_cur];
                pos = value.IndexOf("|");
                if (pos < 0)
                {
                    value = String.Empty;
                }
                else
                {
                    value = value.Substring(pos + 1);
                }
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                isvalid = true;
                if (length > 0)
                {
                    // Value must not have any wildcard
                    if ((value.IndexOf("*") >= 0) || (value.Length != length) || (value.IndexOf("?") >= 0))
                    {
                        isvalid = false;
                    }
                }

                if (isvalid)
                {
                    strtmp = basee;
                    strtmp += value;
                    strtmp += end;
                    value = String.Empty;

                    PatternPartData part = new PatternPartData();
                    part.Channels = channels;
                    part.Type = type;
                    part.Pattern = strtmp;
                    PatternProperty prop = new PatternProperty();
                    prop.Name = "color";
                    prop.Value = name_cur;
                    part.Properties.Add(prop);
                    pData.Parts.Add(part);
                }
            }

            name_cur = "Black";
            check_cur = CheckColor(1, name_cur, colors, colorsIndex);

            // We check if our pattern is on Black Channel
            if (check_cur >= 0)
            {
                value = colors[check_cur];
                pos = value.IndexOf("|");
                if (pos < 0)
                {
                    value = String.Empty;
                }
                else
                {
                    value = value.Substring(pos + 1);
                }
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                isvalid = true;
                if (length > 0)
                {
                    // Value must not have any wildcard
                    if ((value.IndexOf("*") >= 0) || (value.Length != length) || (value.IndexOf("?") >= 0))
                    {
                        isvalid = false;
                    }
                }

                if (isvalid)
                {
                    strtmp = basee;
                    strtmp += value;
                    strtmp += end;
                    value = String.Empty;

                    PatternPartData part = new PatternPartData();
                    part.Channels = channels;
                    part.Type = type;
                    part.Pattern = strtmp;
                    PatternProperty prop = new PatternProperty();
                    prop.Name = "color";
                    prop.Value = name_cur;
                    part.Properties.Add(prop);
                    pData.Parts.Add(part);
                }
            }
            return true;
        }

        public int CheckColor(int type, string color, List<string> colors, List<int> colorsIndex)
        {
            // Returns the index of the first entry whose ColorsIndex equals type and whose name,
            // the text before '|', equals color under PatternUtils.CompareNoCase; otherwise -1. An
            // entry of that type with no '|' or an empty name ends the search at once with -1,
            // even if a later entry would match. colorsIndex must be at least as long as colors.
            int size = colors.Count;
            if (size <= 0)
            {
                return -1;
            }

            string colortmp;

            for (int i = 0; i < size; i++)
            {
                if (colorsIndex[i] == type)
                {
                    colortmp = colors[i];
                    // Without '|', pos 0 makes the name empty, which triggers the -1 just below.
                    int pos = colortmp.IndexOf("|");
                    if (pos < 0)
                    {
                        pos = 0;
                    }
                    colortmp = colortmp.Substring(0, pos);
                    if (String.IsNullOrEmpty(colortmp))
                    {
                        return -1;
                    }

                    if (PatternUtils.CompareNoCase(colortmp, color) == 0)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        private string GetStringConvert(string str)
        {
            // Returns str without ':', '<', '>' and '|'. "<.>*" becomes ".*"; a null or empty
            // input gives an empty string.
            string conv = String.Empty;

            if (String.IsNullOrEmpty(str))
            {
                return conv;
            }

            int size = str.Length;
            if (size <= 0)
            {
                return conv;
            }

            char car;
            for (int i = 0; i < size; i++)
            {
                car = str[i];
                switch (car)
                {
                    case ':':
                    case '<':
                    case '>':
                    case '|':
                        break;
                    default:
                        conv += car.ToString();
                        break;
                }
            }

            return conv;
        }

        private int GetStringLength(string str)
        {
            // Counts the characters other than '*', ':', '<', '>' and '|', so "AB<??>*" counts 4.
            int length = 0;

            string str_tmp = str;
            int size_str_tmp = str_tmp.Length;

            if (String.IsNullOrEmpty(str_tmp) || (size_str_tmp <= 0))
            {
                return length;
            }

            for (int i = 0; i < size_str_tmp; i++)
            {
                switch (str_tmp[i])
                {
                    case '*':
                    case ':':
                    case '<':
                    case '>':
                    case '|':
                        break;
                    default:
                        length++;
                        break;
                }
            }

            return length;
        }

        public String GetTitleXML(PatternData pData, out int length)
        {
            // Converts pData.Wizard.Title into the marked form it returns, and stores a "title"
            // property holding str_col. The group between '<' and '>' is split into a literal
            // head, the wildcard span and a literal tail. The span becomes a G1 marker, with ':'
            // and a count for '?' runs, or a G2:count marker after '*'. length counts the real
            // characters covered, markers excluded. Unsupported shapes return an empty string,
            // with Properties already cleared unless pData was null.
            string title = String.Empty;
            length = 0;

            if (pData == null)
            {
                return title;
            }

            // Existing properties are dropped before parsing, so every later early exit returns
            // with Properties empty.
            pData.Properties.Clear();

            string part1, driver1, desc, attribute1;
            string str_post = String.Empty;
            string str_col = String.Empty;

            string str_pre = String.Empty;

            driver1 = "G1";
            attribute1 = "G2";

            // Get the pattern
            part1 = pData.Wizard.Title;
            // The text before '<' is carried over literally and counted.
            int strPos = part1.IndexOf("<");
            if (strPos < 0)
            {
                return title;
            }
            if (strPos > 0)
            {
                str_pre = part1.Substring(0, strPos);
                length += GetStringLength(part1.Substring(0, strPos));
            }
            part1 = part1.Substring(strPos + 1);

            strPos = part1.IndexOf(">");
            // '>' must exist and the group must be non-empty.
            if (strPos <= 0)
            {
                return title;
            }
            desc = part1.Substring(strPos + 1);
            part1 = part1.Substring(0, strPos);
            if (String.IsNullOrEmpty(part1))
            {
                return title;
            }

            // Check...
            strPos = 0;
            int lenPart = part1.Length;
            if (lenPart <= 0)
            {
                return title;
            }

            // The group needs at least one '*' or '?'; a purely literal group gives no title.
            for (strPos = 0; strPos < lenPart; strPos++)
            {
                if ((part1[strPos] == '*') || (part1[strPos] == '?'))
                {
                    break;
                }
            }
            if (strPos >= lenPart)
            {
                return title;
            }

            // The literal head of the group, such as "CD" in "<CD??>", goes to both outputs and
            // into the count.
            if (strPos > 0) // 2 partie
            {
                str_pre += part1.Substring(0, strPos);
                length += GetStringLength(part1.Substring(0, strPos));

                str_col += part1.Substring(0, strPos);
                part1 = part1.Substring(strPos);
                lenPart = part1.Length;
                if ((lenPart <= 0) || String.IsNullOrEmpty(part1))
                {
                    return title;
                }
            }

            // The literal tail after the last wildcard is held in str_post and appended after the
            // marker.
            for (strPos = lenPart - 1; strPos >= 0; strPos--)
            {
                if ((part1[strPos] == '*') || (part1[strPos] == '?'))
                {
                    break;
                }
            }
            if (strPos < 0)
            {
                return title;
            }
            if (strPos < (lenPart - 1)) // 4 partie
            {
                str_post = part1.Substring(strPos + 1);
                part1 = part1.Substring(0, strPos + 1);
            }

            if (String.IsNullOrEmpty(part1))
            {
                return title;
            }

            // Every valid title gets the G1 marker. str_col gets it framed by '|' on both sides.
            str_pre += "|";
            str_pre += driver1;

            str_col += "|";
            str_col += driver1;
            str_col += "|";

            // A lone '*' is valid only for non-fixed data and gives "|G1|".
            if (PatternUtils.CompareNoCase(part1, "*") == 0)
            {
                if (pData.Wizard.Fixed)
                {
                    return title;
                }
                else
                {
                    str_pre += "|";
                }
            }
            else
            {
                strPos = part1.IndexOf("*");
                // A '*' after other wildcard characters is unsupported.
                if (strPos > 0)
                {
                    return title;
                }
                else
                {
                    if (strPos == 0)
                    {
                        if (pData.Wizard.Fixed)
                        {
                            return title;
                        }
                        else
                        {
                            // '*' followed by '?' marks, e.g. group "*x??": the literal "x" is
                            // kept and the two marks give "|G2:2|". str_pre becomes "|G1|x|G2:2|",
                            // str_col becomes "|G1|x|G2|", and length grows by 3.
                            str_pre += "|";

                            part1 = part1.Substring(1);
                            strPos = part1.IndexOf("?");
                            if (strPos < 0)
                            {
                                return title;
                            }
                            if (strPos > 0)
                            {
                                str_pre += part1.Substring(0, strPos);
                                str_col += part1.Substring(0, strPos);
                                length += GetStringLength(part1.Substring(0, strPos));
                                part1 = part1.Substring(strPos);
                            }

                            strPos = GetStringLength(part1);
                            if (strPos <= 0)
                            {
                                return title;
                            }
                            length += strPos;
                            driver1 = strPos.ToString();

                            str_pre += "|";
                            str_pre += attribute1;
                            str_pre += ":";
                            str_pre += driver1;

                            str_pre += "|";
                            str_col += "|";
                            str_col += attribute1;
                            str_col += "|";
                            driver1 = String.Empty;
                        }
                    }
                    else
                    {
                        // Only '?' marks: their count follows the G1 marker. "AB<CD??>EF..."
                        // returns "ABCD|G1:2|EF" with length 8 and stores "CD|G1|".
                        strPos = GetStringLength(part1);
                        if (strPos <= 0)
                        {
                            return title;
                        }
                        driver1 = strPos.ToString();
                        str_pre += ":";
                        str_pre += driver1;
                        str_pre += "|";
                        length += strPos;
                        driver1 = String.Empty;
                    }
                }
            }
            // The tail goes into both outputs, but only str_pre receives the text after '>' below.
            if (!String.IsNullOrEmpty(str_post))
            {
                str_pre += str_post;
                length += GetStringLength(str_post);
                str_col += str_post;
            }
            // The text after '>', up to its last "...", is appended to str_pre only. Non-manual
            // mode always appends it. Manual mode skips it for fixed data whose Wizard.Type is
            // ALLCHANNELS.
            if (!String.IsNullOrEmpty(desc))
            {
                if (!m_manuel)
                {
                    // We ignore the end of the title (...)
                    strPos = desc.LastIndexOf("...");
                    if (strPos < 0)
                    {
                        str_pre += desc;
                        length += GetStringLength(desc);
                    }
                    else
                    {
                        str_pre += desc.Substring(0, strPos);
                        length += GetStringLength(desc.Substring(0, strPos));
                    }
                }
                else if (pData.Wizard.Type != PartTypes.ALLCHANNELS || !pData.Wizard.Fixed)
                {
                    // We ignore the end of the title (...)
                    strPos = desc.LastIndexOf("...");
                    if (strPos < 0)
                    {
                        str_pre += desc;
                        length += GetStringLength(desc);
                    }
                    else
                    {
                        str_pre += desc.Substring(0, strPos);
                        length += GetStringLength(desc.Substring(0, strPos));
                    }
                }
            }

            // str_col keeps only the group's literals and markers, without the prefix and the text
            // after '>'.
            PatternProperty colprop = new PatternProperty();
            colprop.Name = "title";
            colprop.Value = str_col;
            pData.Properties.Add(colprop);

            return str_pre;
        }
    }
}
