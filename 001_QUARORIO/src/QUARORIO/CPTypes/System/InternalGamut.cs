using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BasicTools.Logging;
using QUARORIO.CP;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.Tools.QuarorioResult;
using QUARORIO.Util.Interfaces;
using QUARORIO.BasicTools;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Internal gamut can be placed in directory .pdata in profile directory or as absolute path.
    /// </summary>
    public class InternalGamut
    {
        #region KeepLastCheckedGamutFiles

        /// <summary>
        /// A list for caching the verification state of the gamut files to avoid verifying each
        /// gamut file during a soft proofing preview.
        /// </summary>
        static List<VerifiedGamutFile> _verifiedGamutFiles = new List<VerifiedGamutFile>();

        #endregion

        #region Private cons

        private IPathTranslate _pathTranslate;
        private QUARORIO.CPInterop.IInterop _interop;
        /// <summary>
        /// At most ten verification results are kept; when full, the oldest entry (last in the
        /// list) is dropped before a new one is put at the front.
        /// </summary>
        private const int NUMBER_OF_CACHED_ITEMS = 10;
        #endregion

        #region Public cons
        /// <summary>
        /// Initializes a new instance of the <see cref="InternalGamut"/> class.
        /// </summary>
        /// <param name="pathTranslate">The path translate.</param>
        /// <param name="interop">The Profile Tools interface.</param>
        public InternalGamut(IPathTranslate pathTranslate, QUARORIO.CPInterop.IInterop interop)
        {
            _pathTranslate = pathTranslate;
            _interop = interop;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Called by EditProfileFile when a profile should be saved.
        /// If internal gamut is checked the existance of the internal gamut file is checked.
        /// </summary>
        /// <returns></returns>
        public QuarorioResult.IQuarorioResult Check(string profileName, out bool missingGamutFile)
        {
            // Set first so every return path, including the early successes and errors, leaves it
            // false unless the gamut file is proven missing.
            missingGamutFile = false;
            if (string.IsNullOrEmpty(profileName))
            {
                return QuarorioResultFactory.GetSuccess();
            }
            // Only these profile extensions can carry an internal gamut; any other name passes
            // without a check.
            if (!profileName.EndsWith("mx3", StringComparison.InvariantCultureIgnoreCase) &&
                !profileName.EndsWith("mx3x", StringComparison.InvariantCultureIgnoreCase) &&
                !profileName.EndsWith("mx4", StringComparison.InvariantCultureIgnoreCase) &&
                !profileName.EndsWith("mx4x", StringComparison.InvariantCultureIgnoreCase) &&
                !profileName.EndsWith("mx5", StringComparison.InvariantCultureIgnoreCase))
            {
                return QuarorioResultFactory.GetSuccess();
            }

            // A profile that does not exist on disk is reported as an error rather than passed,
            // since its gamut reference cannot be read.
            if (!File.Exists(profileName))
            {
                return QuarorioResultFactory.GetCustomError(CPTools.Controller.Consistency.CheckConsistencyMessagesTools.GetShortMessage(Resources.ConsistencyCheck_GetGamutFromMXErrorShort, profileName));
            }
            string gamutFile = string.Empty;
            try
            {
                gamutFile = _interop.HFTools.ProfileAccess.GetGammutFile(profileName);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
                return QuarorioResultFactory.GetErrorFromException(ex);
            }
            // An empty gamut entry means the profile uses no internal gamut, so there is nothing
            // to verify.
            if (string.IsNullOrEmpty(gamutFile))
            {
                return QuarorioResultFactory.GetSuccess();

            }
            string fullpath = _pathTranslate.CombineSystemPath(gamutFile);
            // If translation returns the input unchanged, the path is resolved against the suite's
            // application data folder instead.
            if (fullpath == gamutFile)//CombineSystemPath may returns the same input parameter when it fails
            {
                fullpath = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), gamutFile);
            }
            // Either the raw entry or the resolved path may exist; the cache lookup and
            // verification below always use the resolved path.
            if (File.Exists(gamutFile) || File.Exists(fullpath))
            {
                bool isValid = true;

                // The lookup ignores case, so paths differing only in letter case share one cache
                // entry.
                VerifiedGamutFile vgf = _verifiedGamutFiles.FirstOrDefault(x => x.Filename.Equals(fullpath, StringComparison.InvariantCultureIgnoreCase));
                if (vgf != null)
                {
                    // if the gamut file is already known we skip the verification 
                    // since this may take some time and should be done only once per file
                    isValid = vgf.VerificationPassed;

                }
                else
                {
                    isValid = _interop.HFTools.ProfileAccess.VerifyGamutFile(fullpath);
                    VerifiedGamutFile newvgp = new VerifiedGamutFile(fullpath, isValid);
                    // Eviction happens before insertion so the list never grows beyond ten
                    // entries; newest entries sit at index 0.
                    if (_verifiedGamutFiles.Count == NUMBER_OF_CACHED_ITEMS)
                    {
                        _verifiedGamutFiles.RemoveAt(NUMBER_OF_CACHED_ITEMS - 1);
                    }
                    _verifiedGamutFiles.Insert(0, newvgp);

                }
                // A failed verification stays cached, so the same file keeps failing without
                // re-verification until it is evicted.
                if (!isValid)
                {
                    var result = (IQuarorioResult)QuarorioResultFactory.GetError(QuarorioResultType.RuntimeError);
                    result.UserMessage = String.Format(Resources.ConsistencyCheck_GamutFileNotValid, gamutFile, profileName);
                    result.Result = new InvalidFileResultArg(gamutFile);

                    return result;
                }
                return QuarorioResultFactory.GetSuccess();
            }
            // Only reached when neither path exists; this is the one case where the out flag is
            // set true.
            missingGamutFile = true;
            var result2 = QuarorioResultFactory.GetCustomError(CPTools.Controller.Consistency.CheckConsistencyMessagesTools.GetShortMessage(Resources.ConsistencyCheck_InternalGamutNotFoundShort, gamutFile, profileName));
            result2.Result = new InvalidFileResultArg(gamutFile);
            return result2;
        }
        #endregion

    }
    /// <summary>
    /// Helper class to keep number of passed/failed verified gamut files
    /// </summary>
    internal class VerifiedGamutFile
    {
        /// <summary>
        /// Full path of the gamut file
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Indicates if the gamut file passed the verification
        /// </summary>
        public bool VerificationPassed { get; set; }


        /// <summary>
        /// Holds one cached verification result keyed by the resolved full path.
        /// </summary>
        public VerifiedGamutFile(string filename, bool verificationPassed)
        {
            this.Filename = filename;
            this.VerificationPassed = verificationPassed;
        }
    }


}
