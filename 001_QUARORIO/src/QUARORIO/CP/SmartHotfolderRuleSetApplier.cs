/*
 * Picks, for one incoming image file, the first proof standard or profile that a smart hotfolder
 * rule set maps it to. ApplyRules walks the rule details by ascending priority. Each detail first
 * tests the image: either its file name against a pattern with * and ? wildcards, or, for the
 * prestart type, its folder under the hotfolder. Wildcard captures from that test go into the
 * proof rule value, which is then compared without regard to case with each candidate name. The
 * candidates are standard names from the database or profile files in the rule set's folder,
 * depending on the search type. The first matching detail and name win, and failures are logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BasicTools.Logging;
using QUARORIO.Db;
using QUARORIO.CPTypes.SmartHotfolder;

namespace QUARORIO.CP
{
    public class SmartHotfolderRuleSetApplier : ISmartHotfolderRuleSetApplier
    {
        #region Private Fields
        /// <summary>
        /// Used only to list standard names when the rule set searches standards.
        /// </summary>
        private IDbCommon _db;
        #endregion Private Fields

        public SmartHotfolderRuleSetApplier(IDbCommon db)
        {
            _db = db;
        }

        /// <summary>
        /// When no detail matches, every output ends up empty and usedDetail is a new blank entity.
        /// When one matches, firstMatch is the candidate name, or its full file path for profile
        /// searches. The two WithoutWildchards outputs then hold that detail's image and proof
        /// values with the wildcards filled in. Any exception, including one from a duplicate
        /// priority, is logged and leaves the outputs as they were when it occurred.
        /// </summary>
        public void ApplyRules(SmartHotfolderRuleEntity ruleset, string hfPath, string pathToImage, out string firstMatch,
            out SmartHotfolderRuleDetailsEntity usedDetail, out string imageRuleValueWithoutWildchards,
            out string proofRuleValueWithoutWildchards)
        {
            // Outputs get defaults first so each is assigned even when the try block fails early.
            usedDetail = new SmartHotfolderRuleDetailsEntity();
            imageRuleValueWithoutWildchards = string.Empty;
            proofRuleValueWithoutWildchards = string.Empty;
            firstMatch = string.Empty;
            
            string imageName = Path.GetFileNameWithoutExtension(pathToImage);
            
            string imageDirectory = string.Empty;
            try
            {
                #region QUARORIO.Prestart tags - will trigger image match
                // The parent folder is looked up only when some detail uses the prestart type and
                // pathToImage is more than a bare extensionless name. Otherwise imageDirectory
                // stays empty and no prestart detail can match.
                if (ruleset.RuleMappingDetails.Any(x => x.ImageRuleType == SmartHotfolderRuleSearchMatchImage.QUARORIOPrestart) && !(imageName.Equals(pathToImage)))
                {
                    DirectoryInfo directory = Directory.GetParent(pathToImage);
                    if (directory != null)
                    {
                        imageDirectory = directory.FullName;
                    }
                }
                #endregion QUARORIO.Prestart tags - will trigger image match

                // Candidate names are read once and reused for every detail; their order decides
                // which of several matching names is taken.
                var prooftandardOrProfileList = GetProofStandardOrProfileNames(ruleset);

                SortedDictionary<int, SmartHotfolderRuleDetailsEntity> detailsSorteedByPriorityAscending = GetSortedRuleDetails(ruleset);
                foreach (SmartHotfolderRuleDetailsEntity detail in detailsSorteedByPriorityAscending.Values)
                {
                    #region for each detail in priority order
                    bool takeThisDetail = false;

                    #region compute standardName or profileName variable
                    foreach (string standardOrProfileName in prooftandardOrProfileList)
                    {
                        #region for each standardOrProfileName
                        // Match state is reset for every candidate name. The image test below
                        // depends only on the detail and the image name, so it gives the same
                        // result for each candidate.
                        bool imageMatch = false;
                        List<string> questionMarkMatchValues = new List<string>();
                        string asterixMatchValue = string.Empty;
                        bool asterixUsed = false;

                        #region compute image matches
                        string imageRegex = string.IsNullOrEmpty(detail.ImageRuleValue) ? string.Empty : detail.ImageRuleValue;
                        // Escaping makes the rule text match literally, but * and ? are left alone
                        // because they are turned into groups below.
                        imageRegex = AddBackslashBeforeRegexSpecialCharacters(imageRegex);

                        // mustBeginWith and mustEndWith anchor the pattern at the start or end of
                        // the name; any other non-prestart type is unanchored and matches
                        // anywhere.
                        switch (detail.ImageRuleType)
                        {
                            case SmartHotfolderRuleSearchMatchImage.mustBeginWith:
                                imageRegex = "^" + imageRegex;
                                break;
                            case SmartHotfolderRuleSearchMatchImage.mustEndWith:
                                imageRegex = imageRegex + "$";
                                break;
                            // A prestart detail matches when the image's folder starts with hfPath
                            // combined with the rule value; for example, hfPath C:\HF and value
                            // Coated match an image in C:\HF\Coated\in. It never uses the regex,
                            // so it captures no wildcard values.
                            case SmartHotfolderRuleSearchMatchImage.QUARORIOPrestart:
                                if (!string.IsNullOrEmpty(hfPath) && !string.IsNullOrEmpty(imageDirectory)
                                    && imageDirectory.StartsWith(Path.Combine(hfPath, detail.ImageRuleValue)))
                                {
                                    imageMatch = true;
                                }
                                break;
                        }
                        if (detail.ImageRuleType != SmartHotfolderRuleSearchMatchImage.QUARORIOPrestart)
                        {
                            // When the value contains any '*', each '*' becomes the named group
                            // and '?' is not converted; otherwise each '?' becomes a one-character
                            // group.
                            if (detail.ImageRuleValue.Contains('*'))
                            {
                                imageRegex = imageRegex.Replace("*", @"(?<asterix>.*)");
                                asterixUsed = true;
                            }
                            else
                            {
                                imageRegex = imageRegex.Replace("?", "(.)");
                            }

                            // Example: mustBeginWith with value A?B? on image name A1B2x builds
                            // ^A(.)B(.), which matches with captures 1 and 2.
                            Regex r = new Regex(imageRegex);
                            Match m = r.Match(imageName);
                            if (m.Success)
                            {
                                imageMatch = true;
                                if (asterixUsed)
                                {
                                    asterixMatchValue = m.Groups["asterix"].Value;
                                }
                                else
                                {
                                    // Group 0 is the whole match, so it is skipped and only the
                                    // '?' captures are kept, in pattern order.
                                    int j = 0;
                                    foreach (Group g in m.Groups)
                                    {
                                        if (j != 0)
                                        {
                                            questionMarkMatchValues.Add(g.Value);
                                        }
                                        ++j;
                                    }
                                }
                            }
                        }
                            
                        #endregion compute image match

                        if(imageMatch)
                        {
                            // Captures fill in both rule values. With captures 1 and 2, a proof
                            // value ISO?_? becomes ISO1_2. With '*' capturing Coated from the
                            // image rule *_proof, a proof value * becomes Coated.
                            imageRuleValueWithoutWildchards = ReplaceWildchardsWithValues(detail.ImageRuleValue, questionMarkMatchValues,
                               asterixMatchValue, asterixUsed);
                            proofRuleValueWithoutWildchards = ReplaceWildchardsWithValues(detail.ProofRuleValue, questionMarkMatchValues,
                                asterixMatchValue, asterixUsed);
                            // Every proof comparison ignores case under the invariant culture; a
                            // proof type not listed here never takes the detail.
                            switch (detail.ProofRuleType)
                            {
                                case SmartHotfolderRuleSearchMatchProof.beginsWith:
                                    if (standardOrProfileName.StartsWith(proofRuleValueWithoutWildchards, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        takeThisDetail = true;
                                    }
                                    break;
                                case SmartHotfolderRuleSearchMatchProof.endsWith:
                                    if (standardOrProfileName.EndsWith(proofRuleValueWithoutWildchards, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        takeThisDetail = true;
                                        break;
                                    }
                                    // Also tries the name without its extension. A profile file
                                    // Coated39.icc with value 39 fails the first test because the
                                    // full name ends in .icc, but matches here.
                                    if (Path.GetFileNameWithoutExtension(standardOrProfileName).EndsWith(proofRuleValueWithoutWildchards, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        takeThisDetail = true;
                                    }
                                    break;
                                case SmartHotfolderRuleSearchMatchProof.contains:
                                    if (standardOrProfileName.IndexOf(proofRuleValueWithoutWildchards, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                    {
                                        takeThisDetail = true;
                                    }
                                    break;
                                case SmartHotfolderRuleSearchMatchProof.mustBe:
                                    if (standardOrProfileName.Equals(proofRuleValueWithoutWildchards, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        takeThisDetail = true;
                                    }
                                    break;
                            }
                        }
                        
                        // The first candidate in list order that matches ends the name loop and is
                        // recorded.
                        if (takeThisDetail == true)
                        {
                            firstMatch = standardOrProfileName;
                            break;
                        }
                                                
                        #endregion for each standardOrProfileName
                    }
                    // A taken detail ends the priority loop, so details with larger priority
                    // numbers are never tried.
                    if (takeThisDetail == true)
                    {
                        usedDetail = detail;
                        break;
                    }
                    // A detail that is not taken leaves no values.
                    imageRuleValueWithoutWildchards = string.Empty;
                    proofRuleValueWithoutWildchards = string.Empty;
                    #endregion compute standardName or profileName varibale
                    #endregion for each detail in priority order

                }

                // For profile searches the matched file name becomes a full path. If no file in
                // the folder still has exactly that name, firstMatch becomes empty.
                if (ruleset.SearchType == SmartHotfolderRuleSearchType.Profiles && firstMatch != string.Empty)
                {
                    firstMatch = GetFullProfileName(firstMatch, ruleset.Folder);
                }

            }
            catch (Exception ex)
            {
                // Logged and swallowed, so ApplyRules does not throw for failures inside the try
                // block.
                Logging.Log(ex);
            }
        }

        /// <summary>
        /// Keying by priority makes enumeration run from the lowest number up. Two details with the
        /// same priority make Add throw, which ApplyRules catches and logs.
        /// </summary>
        private static SortedDictionary<int, SmartHotfolderRuleDetailsEntity> GetSortedRuleDetails(SmartHotfolderRuleEntity ruleset)
        {
            SortedDictionary<int, SmartHotfolderRuleDetailsEntity> detailsSorteedByPriorityAscending = new SortedDictionary<int, SmartHotfolderRuleDetailsEntity>();
            foreach (SmartHotfolderRuleDetailsEntity d in ruleset.RuleMappingDetails)
            {
                detailsSorteedByPriorityAscending.Add(d.Priority, d);
            }
            return detailsSorteedByPriorityAscending;
        }

        private List<string> GetProofStandardOrProfileNames(SmartHotfolderRuleEntity ruleset)
        {
            List<string> prooftandardOrProfileList = new List<string>();
            if (ruleset.SearchType == SmartHotfolderRuleSearchType.Standards)
            {
                prooftandardOrProfileList = GetAllStandardNames(_db);
            }
            else
            {
                prooftandardOrProfileList = GetAllProfileNames(ruleset.Folder);
            }
            return prooftandardOrProfileList;
        }

        private static string AddBackslashBeforeRegexSpecialCharacters(string regex)
        {
            // Backslashes are doubled first; if this ran later, it would also double the
            // backslashes added by the other replacements.
            regex = regex.Replace("\\", "\\\\");
            regex = regex.Replace("[", @"\[");
            regex = regex.Replace("^", @"\^");
            regex = regex.Replace("$", @"\$");
            regex = regex.Replace(".", @"\.");
            regex = regex.Replace("|", @"\|");
            regex = regex.Replace("+", @"\+");
            regex = regex.Replace("(", @"\(");
            regex = regex.Replace(")", @"\)");
            return regex;
        }

        private static string ReplaceWildchardsWithValues(string originalString, List<string> questionMarkValues,
            string asterixValue, bool isAsterixUsed)
        {
            string newString = string.Empty;

            if (isAsterixUsed)
            {
                // The capture replaces every '*' in the rule value; an empty capture removes them.
                if (!string.IsNullOrEmpty(asterixValue))
                {
                    newString = originalString.Replace("*", asterixValue);
                }
                else
                {
                    newString = originalString.Replace("*", string.Empty);
                }
            }
            else if (questionMarkValues.Count > 0)
            {
                // One value per '?' found, in order; a '?' beyond the captured values stays as it
                // is.
                int progress = 0;
                int indexOfQuestionMark = -1;
                do
                {
                    // Each search starts just past the last replaced position. For ISO?_? with
                    // values 1 and 2, the '?' at 3 becomes 1, the search from 4 finds '?' at 5 and
                    // inserts 2, giving ISO1_2, and the next search returns -1, which ends the
                    // loop.
                    indexOfQuestionMark = originalString.IndexOf('?', indexOfQuestionMark + 1);
                    if (indexOfQuestionMark != -1 && progress < questionMarkValues.Count)
                    {
                        originalString = originalString.Remove(indexOfQuestionMark, 1);
                        originalString = originalString.Insert(indexOfQuestionMark, questionMarkValues[progress]);
                    }
                    progress++;
                } while (indexOfQuestionMark != -1);
                newString = originalString;
            }
            else
            {
                newString = originalString;
            }
            return newString;

        }

        /// <summary>
        /// Compares file names in the top level of folder exactly and case-sensitively; returns
        /// empty when none is equal.
        /// </summary>
        private static string GetFullProfileName(string firstMatch, string folder)
        {
            string profile = string.Empty;
            foreach (string s in Directory.GetFiles(folder))
            {
                if (Path.GetFileName(s) == firstMatch)
                {
                    profile = s;
                    break;
                }
            }
            return profile;
        }

        private static List<string> GetAllProfileNames(string folder)
        {
            List<string> profileNames = new List<string>();
            foreach (string s in Directory.GetFiles(folder))
            {
                // Only top-level files with these six extensions count, compared case-sensitively,
                // so a .ICC file is not listed; names are returned without their folder.
                if (Path.GetExtension(s) == ".mx4" || Path.GetExtension(s) == ".mx4x" || Path.GetExtension(s) == ".mx5" || Path.GetExtension(s) == ".mxn" || Path.GetExtension(s) == ".mxd" || Path.GetExtension(s) == ".icc")
                {
                    profileNames.Add(Path.GetFileName(s));
                }
            }
            return profileNames;
        }

        private static List<string> GetAllStandardNames(IDbCommon db)
        {
            // Candidates are the values of the database's standard-name dictionary, in its
            // enumeration order.
            return new List<string>(db.GetStandardNamesForJobCreation().Values);
        }
    }
}
