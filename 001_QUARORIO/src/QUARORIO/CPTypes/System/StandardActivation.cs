/*
 * Runs the activation checks for standard details and writes their activation status back to the
 * standard pool. The overrides fetch details from the pool and check a detail's
 * calibration-container bindings, and require at least one activated calibration container. They
 * also check the files its profiles point to, and its proof-control files. GetUsedProfileBase
 * reads the detail's MX, ICC and MXN XML and picks one profile kind, which decides whether the MX,
 * ICC or MXN check path runs. Each check gathers its findings as nested error results on one
 * result object and passes it through QuarorioResultFactory.CorrectResult. Printer and paper names
 * for the long error texts are resolved through the calibration, printer-type and paper pools only
 * when an error is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CPTools.Controller.Consistency;
using QUARORIO.CP.CaliContainers.Interfaces;
using QUARORIO.CP.Standard;
using QUARORIO.CPInterop;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Tools.QuarorioResult;
using IBaseQuarorioResult = QUARORIO.Interfaces.QuarorioResult.IQuarorioResult;
using Properties = QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Used for MixingStandard activation.
    /// </summary>
    public class StandardActivation : Activation<StandardDetail>
    {
        #region members

        /// <summary>
        /// Calibration containers looked up by ID: used to find an activated container before
        /// activation and to build the container collection whose printer and paper types are
        /// checked and named in messages.
        /// </summary>
        private ICaliContainerPool _caliPool;
        /// <summary>
        /// Gamut checker run on every profile file that exists; its output flag is not read by any
        /// caller here.
        /// </summary>
        private InternalGamut _checkInternalGamut;
        /// <summary>
        /// Gives access to HFTools.ProfileAccess, which reads a profile's parameters so its
        /// checksum can be compared with the stored one.
        /// </summary>
        private IInterop _interop;
        /// <summary>
        /// Only passed through to GetProfileParams together with the profile path.
        /// </summary>
        private IProductInfo _productInfo;
        /// <summary>
        /// Turns the printer-type GUIDs of the container collection into names for the long error
        /// texts.
        /// </summary>
        private IPrinterTypePool _printerTypePool;
        /// <summary>
        /// Turns the paper-type GUIDs of the container collection into names for the long error
        /// texts.
        /// </summary>
        private IPaperPool _paperPool;
        /// <summary>
        /// Source of the details handed to the base class and target of every activation-state
        /// update.
        /// </summary>
        private IStandardPool _stdPool;

        #endregion

        #region constructor calls

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="stdPool"></param>
        /// <param name="caliPool"></param>
        /// <param name="checkInternalGamut"> </param>
        /// <param name="interop"></param>
        /// <param name="productInfo"></param>
        /// <param name="printerTypePool"></param>
        /// <param name="paperPool"></param>
        /// <param name="fileLoadService"></param>
        public StandardActivation(IStandardPool stdPool, ICaliContainerPool caliPool, InternalGamut checkInternalGamut, 
            IInterop interop,  IProductInfo productInfo, IPrinterTypePool printerTypePool, IPaperPool paperPool, IFileLoadService fileLoadService) :
            base(fileLoadService)
        {
            // Only stores the services; no pool or file is touched until one of the check or get
            // methods runs.
            _printerTypePool = printerTypePool;
            _paperPool = paperPool;
            _caliPool = caliPool;
            _checkInternalGamut = checkInternalGamut;
            _interop = interop;
            _productInfo = productInfo;
            _stdPool = stdPool;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Default returns ToString().
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Fixed text, the same for every instance whatever its state.
            return "StandardActivation";
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Check the proof control standard for it's existence
        /// and fill the passed standard with this proof control settings
        /// in case there are any, means the standard does not yet exist.
        /// </summary>
        /// <param name="std"></param>
        protected List<IQuarorioResult> CheckProofControlIntern(QUARORIO.CP.Standard.Standard std)
        {
            // Collects one error per problem found across all proof controls of the standard. A
            // standard with no proof controls yields an empty list. The existence check and the
            // validity check are independent, so a missing file can produce errors from both.
            List<IQuarorioResult> results = new List<IQuarorioResult>();

            foreach (StandardProofControl proofControl in std.StdProofControl.Values)
            {
                // A missing file is reported with an InvalidFileResultArg holding the path, and
                // the loop still goes on to the validity check for the same proof control.
                if (!File.Exists(proofControl.FilePathName))
                {
                    var message = CheckConsistencyMessagesTools.GetShortMessage(Properties.Resources.
                        ConsistencyCheck_StandardProofControlNotFound, proofControl.FilePathName, std.Name);
                    var result = QuarorioResultFactory.GetCustomError(message);
                    result.Tag = proofControl.FilePathName + " " + message;
                    result.Result = new InvalidFileResultArg(proofControl.FilePathName);
                    results.Add(result);
                }
                
                // An invalid proof control is first refilled from its file. A non-empty message
                // returned by FillPatchesFromFile is itself the error. An empty message means the
                // fill ran, and validity is tested again below.
                if (!proofControl.IsStandardFileValid)
                {
                    // correct existing proof controls by fill them with proof control settings read
                    // from the standard file in case they are not inside of the standard.
                    string message = proofControl.FillPatchesFromFile(true);

                    if (!string.IsNullOrEmpty(message))
                    {
                        var result = QuarorioResultFactory.GetCustomError(message);
                        result.Tag = proofControl.FilePathName + " " + message;
                        results.Add(result);
                    }
                    else // process error because the file contains other standard information
                    {
                        // Still invalid after a fill that reported no error: the file holds
                        // another kind of standard, so the error names the path and the
                        // "ProofControl" kind.
                        if (!proofControl.IsStandardFileValid)
                        {
                            var errorMessage = string.Format(Properties.Resources.
                                Dialogs_Standard_SelectedXmlFileIsNotProofControlStandardXml_ErrorMessage,
                                proofControl.FilePathName, "ProofControl");

                            var result = QuarorioResultFactory.GetCustomError(errorMessage);
                            result.Tag = proofControl.FilePathName + " " + errorMessage;
                            results.Add(result);
                        }
                    }
                }
            }

            // Check duplicated configurations
            foreach (StandardProofControl standardPigmentControl in std.StdProofControl.Values)
            {
                // Compares every ordered pair of proof controls; ReferenceEquals keeps an entry
                // from matching itself. With entries A and B that are the same, the pair (A,B) is
                // found first and the method returns at once. Only one duplicate error is added,
                // whatever the number of matching pairs.
                foreach (StandardProofControl proofControl in std.StdProofControl.Values)
                {
                    if (!ReferenceEquals(standardPigmentControl, proofControl) && StandardProofControl.AreSame(standardPigmentControl, proofControl))
                    {
                        var errorMessage = string.Format(Properties.Resources.
                            Dialogs_Standard_ProofControlStandardDuplicatedConfigurations, "ProofControl");

                        var result = QuarorioResultFactory.GetCustomError(errorMessage);
                        result.Tag = std.Name + " " + errorMessage;
                        results.Add(result);

                        // Returns with the errors gathered so far plus the single duplicate error;
                        // no further pairs are compared.
                        return results;
                    }
                }
            }
            
            return results;
        }
        
        protected override List<StandardDetail> Get()
        {
            // Delegates to the standard pool; the list is whatever GetDetail returns.
            return _stdPool.GetDetail();
        }

        protected override StandardDetail Get(Guid id)
        {
            // Delegates to the standard pool for a single detail by ID.
            return _stdPool.GetDetail(id);
        }

        protected override IQuarorioResult CheckConsistency(StandardDetail entity)
        {
            // Container bindings are checked first. If they fail, that error is returned as is and
            // no profile check runs.
            IQuarorioResult errorMessage = CheckContainerReferences(entity);
            if (!errorMessage.Succeeded)
                return errorMessage;
            
            IProfileBase used = GetUsedProfileBase(entity);
            // Only an MX profile gets a consistency check here. ICC, MXN and the null case (no
            // profile in use) all return success. The MX check is returned directly with its
            // nested errors.
            if (used is MxProperties)
            {
                var mxra = used as MxProperties;
                return this.CheckMxStandardConsistency(mxra, entity);
            }
            else 
            {
                return QuarorioResultFactory.GetSuccess();
            }            
        }

        protected override IQuarorioResult CheckConsistencyBeforeActivation(StandardDetail entity)
        {
            // no caliset available
            bool caliAsExpected = false;
            // Activation requires at least one activated calibration container. An empty ID list
            // leaves the flag false and yields the CaliSet error. The loop stops at the first
            // activated container found; an ID that is not in the pool is skipped.
            foreach (Guid id in entity.CaliContainerIDs)
            {
                // Get may return null for an ID the pool does not hold; the null test lets the
                // loop move on to the next ID.
                ICaliContainerBase cali = _caliPool.Get(id);

                if (cali != null && cali.ActivationStatus == ActivationStatus.Activated)
                {
                    caliAsExpected = true;
                    break;
                }
            }

            if (!caliAsExpected)
            {
                // The error carries no parameters, so it names neither the standard nor the
                // missing container IDs.
                return QuarorioResultFactory.GetCustomError(Properties.Resources.
                    ConsistencyCheck_CaliSetNotFound);
            }
            else
                return QuarorioResultFactory.GetSuccess();
        }

        protected override IQuarorioResult CheckForActivation(StandardDetail entity)
        {
            // Profile checks run first. A failing result is returned without looking at the proof
            // controls, so proof-control errors only appear when every profile check passed.
            IQuarorioResult result = CheckActiveEntity(entity);
            if (!result.Succeeded)
                return result;

            // First check if the proof control is available and was activated.
            CheckProofControlIntern(entity.ParentStandard).ForEach(r => result.NestedResults.Add(r));

            // Proof-control errors have been appended as nested results, so the result is passed
            // through CorrectResult again after the additions.
            return QuarorioResultFactory.CorrectResult(result);
        }

        /// <summary>
        /// Set the activation state to standards.
        /// </summary>
        /// <param name="entities"></param>
        protected override void SetActivationState(List<StandardDetail> entities, ActivationStatus state)
        {
            // Each detail gets the new status and is written back at once through
            // UpdateStandardDetail with false as its second argument. An empty list changes
            // nothing.
            entities.ForEach(delegate(StandardDetail entity)
            {
                entity.ActivationStatus = state;
                this._stdPool.UpdateStandardDetail(entity, false);
            });
        }

        /// <summary>
        /// General check of the profiles used by a standard.
        /// </summary>
        protected IQuarorioResult CheckActiveEntity(StandardDetail entity)
        {
            // Starts from a success result and copies into it the nested results of the sub-checks
            // for the chosen profile kind. When GetUsedProfileBase returns null, no branch runs
            // and the success result is passed through CorrectResult unchanged.
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            IProfileBase used = GetUsedProfileBase(entity);

            if (used is MxProperties)
            {
                var mxra = used as MxProperties;
                // initial consistency checks
                new List<IBaseQuarorioResult>(this.CheckMxStandardConsistency(mxra, entity).NestedResults).
                    ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });

                // references to files                    
                new List<IBaseQuarorioResult>(this.CheckMxStandardFileReference(mxra, entity).NestedResults).
                    ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });
            }
            else if (used is IccProperties)
            {
                var icc = used as IccProperties;
                // No profiles available, check and inform
                new List<IBaseQuarorioResult>(this.CheckIccStandardFileReferences(icc.InputProfile, icc.OutputProfile, entity).NestedResults).
                    ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });
            }
            else if (used is MxnProperties)
            {
                var mxn = used as MxnProperties;
                // initial consistency checks
                new List<IBaseQuarorioResult>(this.CheckMxnStandardConsistency(mxn, entity).NestedResults).
                    ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });

                new List<IBaseQuarorioResult>(this.CheckMxnStandardFileReferences(mxn, entity).NestedResults).
                    ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });
            }

            return QuarorioResultFactory.CorrectResult(result);
        }

        
        #region Check References special for Standards

        /// <summary>
        /// Check the container references.
        /// </summary>
        private IQuarorioResult CheckContainerReferences(StandardDetail det)
        {
            // The collection is built from the detail's container IDs through the calibration
            // pool. A standard counts as bound only when the collection supports at least one
            // printer type and at least one paper type.
            ICaliContainerCollection collection = det.GetCaliContainerCollection(_caliPool);

            List<Guid> supported = collection.GetSupportedPrinterTypes();
            List<Guid> paperTypes = collection.GetSupportedPaperTypes();

            if (supported.Count == 0 || paperTypes.Count == 0)
            {
                // The error is made from an ArgumentException that carries the localized text,
                // with the standard name filled in. Its Tag is set to the user message so it
                // matches the Tag the other checks set.
                var message = QuarorioResultFactory.GetErrorFromException(new ArgumentException(String.Format(Properties.Resources.
                    ConsistencyCheck_CaliContainerNoBinding, det.ParentStandard.Name)));
                message.Tag = message.UserMessage;
                return message;
            }

            return QuarorioResultFactory.GetSuccess();
        }

        /// <summary>
        /// Check if we still have the contone profile of the standard
        /// and whether its checksum matches.
        /// </summary>
        /// <returns></returns>
        private IQuarorioResult CheckStandardContoneReference(string profile, uint checksum, StandardDetail det)
        {
            // An empty path means this profile is not used. The case of an empty path with a
            // nonzero checksum is reported by the consistency check, not here.
            if (String.IsNullOrEmpty(profile))
            {
                return QuarorioResultFactory.GetSuccess();
            }

            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            // Missing file: the short message names the path and the standard. The Tag holds the
            // long text with the printer and paper names, and the Result carries the path as an
            // InvalidFileResultArg.
            if (!File.Exists(profile))
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);

                var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                    Properties.Resources.ConsistencyCheck_StandardContoneProfileNotFound_Short, profile, det.ParentStandard.Name);

                var message = string.Format(Properties.Resources.
                    ConsistencyCheck_StandardContoneProfileNotFound,
                    profile, det.ParentStandard.Name, printers, papers);

                var part = QuarorioResultFactory.GetCustomError(shortMessage);
                part.Tag = message;
                part.Result = new InvalidFileResultArg(profile);
                result.NestedResults.Add(part);
            }
            else
            {
                bool missingGamutFile;
                // The gamut check runs only on an existing file; its result is added only when it
                // failed, and missingGamutFile is not read.
                IQuarorioResult singleResult = this._checkInternalGamut.Check(profile, out missingGamutFile);
                if (!singleResult.Succeeded)
                {
                    result.NestedResults.Add(singleResult);
                }

                uint hfChecksum = 0;
                // A null return means the profile's parameters could not be read. That is reported
                // as an error with a fixed English text, and no checksum comparison is made.
                ProfileCOMInfo.OutputParams profileInfo = this._interop.HFTools.ProfileAccess.GetProfileParams(this._productInfo, profile);

                if (profileInfo == null)
                {
                    String message = String.Format("Failed to get profiles parameters for: {0}", profile);
                    singleResult = QuarorioResultFactory.GetCustomError(message);
                    singleResult.Tag = message;
                    singleResult.Result = new InvalidFileResultArg(profile);
                    result.NestedResults.Add(singleResult);
                }
                else
                {
                    hfChecksum = profileInfo.GetChecksum();

                    // The stored checksum must equal the one read from the file. For example, a
                    // stored 0 with a file reporting 12345 gives an error whose short message
                    // shows 12345, so the user sees the value the file now has.
                    if (checksum != hfChecksum)
                    {
                        string printers, papers;
                        this.GetPrinterAndPaperNames(det, out printers, out papers);

                        singleResult = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(
                            Properties.Resources.ConsistencyCheck_StandardContoneProfileChecksumError_Short, profile, hfChecksum.ToString()));
                        singleResult.Tag = string.Format(
                            Properties.Resources.ConsistencyCheck_StandardContoneProfileChecksumError,
                            profile, hfChecksum, printers, papers);
                        singleResult.Result = new InvalidFileResultArg(profile);
                        result.NestedResults.Add(singleResult);
                    }                    
                }
            }
            
            // Passed through CorrectResult after any nested errors were added, rather than
            // returned as the plain success created above.
            return QuarorioResultFactory.CorrectResult(result);
        }


        /// <summary>
        /// Check if we still have the dot proof profile of the standard
        /// and whether its checksum matches.
        /// </summary>
        /// <returns></returns>
        private IQuarorioResult CheckStandardDotproofReference(string profile, uint checksum, StandardDetail det)
        {
            // Same steps as the contone check: an empty path is success, then existence, gamut,
            // readable parameters and checksum. Unlike the contone check, the short messages name
            // only the path, not the standard or the read checksum.
            if (String.IsNullOrEmpty(profile))
            {
                return QuarorioResultFactory.GetSuccess();
            }

            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            if (!File.Exists(profile))
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);

                var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                    Properties.Resources.ConsistencyCheck_StandardDotProofProfileProfileNotFound_Short, profile);
                var message = String.Format(Properties.Resources.
                    ConsistencyCheck_StandardDotProofProfileProfileNotFound,
                    profile, printers, papers);

                var part = QuarorioResultFactory.GetCustomError(shortMessage);
                part.Tag = message;
                part.Result = new InvalidFileResultArg(profile);
                result.NestedResults.Add(part);
            }
            else
            {
                bool missingGamutFile;
                IQuarorioResult singleResult = this._checkInternalGamut.Check(profile, out missingGamutFile);
                if (!singleResult.Succeeded)
                {
                    result.NestedResults.Add(singleResult);
                }
                
                uint hfChecksum = 0;
                ProfileCOMInfo.OutputParams profileInfo = this._interop.HFTools.ProfileAccess.GetProfileParams(this._productInfo, profile);

                if (profileInfo == null)
                {
                    string message = string.Format("Failed to get profile parameters for: {0}", profile);
                    singleResult = QuarorioResultFactory.GetCustomError(message);
                    singleResult.Tag = message;
                    singleResult.Result = new InvalidFileResultArg(profile);
                    result.NestedResults.Add(singleResult);
                }
                else
                {
                    hfChecksum = profileInfo.GetChecksum();

                    if (checksum != hfChecksum)
                    {
                        string printers, papers;
                        this.GetPrinterAndPaperNames(det, out printers, out papers);

                        singleResult = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(
                            Properties.Resources.ConsistencyCheck_StandardDotProofProfileChecksumError_Short, profile));
                        singleResult.Tag = string.Format(
                            Properties.Resources.ConsistencyCheck_StandardDotProofProfileChecksumError,
                            profile, hfChecksum, printers, papers);
                        singleResult.Result = new InvalidFileResultArg(profile);
                        result.NestedResults.Add(singleResult);
                    }                    
                }                
            }
            return QuarorioResultFactory.CorrectResult(result);
        }

        /// <summary>
        /// Check if we still have the icc characterization profile of the standard.
        /// </summary>
        /// <returns></returns>
        private IQuarorioResult CheckStandardIccCharacterReference(string profile, StandardDetail det)
        {
            // Characterization profiles get only an existence check; no gamut or checksum test is
            // made for them.
            if (String.IsNullOrEmpty(profile))
            {
                return QuarorioResultFactory.GetSuccess();
            }

            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            if (!File.Exists(profile))
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);
                IQuarorioResult part = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(
                    Properties.Resources.ConsistencyCheck_StandardICCCharProfileNotFound_Short, profile));
                part.Tag = string.Format(
                    Properties.Resources.ConsistencyCheck_StandardICCCharProfileNotFound, profile, printers, papers);
                part.Result = new InvalidFileResultArg(profile);
                result.NestedResults.Add(part);
            }

            return QuarorioResultFactory.CorrectResult(result);
        }

        #endregion

        #region Check Standards

        private IQuarorioResult CheckMxStandardConsistency(MxProperties mx, StandardDetail det)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            // consistency of empty references (empty reference with non zero checksum and vice versad)
            if (string.IsNullOrEmpty(mx.ContoneProfile) && mx.CheckSumContone != 0)
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);
                IQuarorioResult part = QuarorioResultFactory.GetCustomError(Properties.Resources.
                    ConsistencyCheck_StandardContoneProfileChecksumNotEmpty_Short);
                part.Tag = string.Format(Properties.Resources.
                    ConsistencyCheck_StandardContoneProfileChecksumNotEmpty, printers, papers);
                result.NestedResults.Add(part);
            }
            // Same rule for the dot-proof profile: an empty path with a nonzero stored checksum is
            // an error.
            if (string.IsNullOrEmpty(mx.DotProofProfile) && mx.CheckSumDotProof != 0)
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);
                IQuarorioResult part = QuarorioResultFactory.GetCustomError(Properties.Resources.
                    ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty_Short);
                part.Tag = string.Format(
                    Properties.Resources.ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty, printers, papers);
                result.NestedResults.Add(part);
            }

            return QuarorioResultFactory.CorrectResult(result);
        }


        /// <summary>
        /// Check if all needed profiles are available.
        /// </summary>
        private IQuarorioResult CheckMxStandardFileReference(MxProperties mx, StandardDetail det)
        {
            // Gathers the contone, dot-proof and characterization file checks into one result, in
            // that order. Each sub-check returns success on its own when its path is empty.
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            // proof profiles
            new List<IBaseQuarorioResult>(this.CheckStandardContoneReference(mx.ContoneProfile, mx.CheckSumContone, det).
                NestedResults).ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });

            new List<IBaseQuarorioResult>(this.CheckStandardDotproofReference(mx.DotProofProfile, mx.CheckSumDotProof, det).
                NestedResults).ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });

            // adapted emulation profiles
            new List<IBaseQuarorioResult>(this.CheckStandardIccCharacterReference(mx.ICCCharacterizationProfile, det).
                NestedResults).ForEach(delegate(IBaseQuarorioResult r) { result.NestedResults.Add(r); });

            return QuarorioResultFactory.CorrectResult(result);
        }

        /// <summary>
        /// Check the profiles of the ICC Mixing Standard.
        /// </summary>
        private IQuarorioResult CheckIccStandardFileReferences(string inputprofile, string outputprofile, StandardDetail det)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            // An empty path is skipped; a set path is only tested for existence. The input and
            // output profiles are checked independently, so both can add an error.
            if (!string.IsNullOrEmpty(inputprofile) && !File.Exists(inputprofile))
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);

                var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                    Properties.Resources.ConsistencyCheck_StandardICCInputProfileNotFound_Short, inputprofile);

                var message = string.Format(Properties.Resources.
                    ConsistencyCheck_StandardICCInputProfileNotFound, inputprofile, printers, papers);

                var part = QuarorioResultFactory.GetCustomError(shortMessage);
                part.Tag = message;
                part.Result = new InvalidFileResultArg(inputprofile);
                result.NestedResults.Add(part);
            }

            if (!string.IsNullOrEmpty(outputprofile) && !File.Exists(outputprofile))
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);

                var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                    Properties.Resources.ConsistencyCheck_StandardICCOutputProfileNotFound_Short, outputprofile);
                var message = string.Format(Properties.Resources.
                    ConsistencyCheck_StandardICCOutputProfileNotFound, outputprofile, printers, papers);

                var part = QuarorioResultFactory.GetCustomError(shortMessage);
                part.Tag = message;
                part.Result = new InvalidFileResultArg(outputprofile);
                result.NestedResults.Add(part);
            }
            return QuarorioResultFactory.CorrectResult(result);
        }

        /// <summary>
        /// Check for any Inconsistencies in the MXN Mixing Standard.
        /// </summary>
        private IQuarorioResult CheckMxnStandardConsistency(MxnProperties mxn, StandardDetail det)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            // Same rule as for MX: an MXN contone path that is empty while its stored checksum is
            // nonzero is an error.
            if (string.IsNullOrEmpty(mxn.ContoneProfile) && mxn.CheckSumContone != 0)
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);

                var part = QuarorioResultFactory.GetCustomError(Properties.Resources.
                    ConsistencyCheck_StandardContoneProfileChecksumNotEmpty_Short);
                part.Tag = string.Format(Properties.Resources.
                    ConsistencyCheck_StandardContoneProfileChecksumNotEmpty, printers, papers);
                result.NestedResults.Add(part);
            }

            // Same rule for the MXN dot-proof profile.
            if (string.IsNullOrEmpty(mxn.DotProofProfile) && mxn.CheckSumDotProof != 0)
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);
                var part = QuarorioResultFactory.GetCustomError(Properties.Resources.
                    ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty_Short);
                part.Tag = string.Format(Properties.Resources.
                    ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty, printers, papers);
                result.NestedResults.Add(part);
            }

            return result;
        }

        /// <summary>
        /// Check the file references of the MXN Mixing Profiles.
        /// </summary>
        private IQuarorioResult CheckMxnStandardFileReferences(MxnProperties mxn, StandardDetail det)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            // MXN profiles repeat the contone steps inline with MXN-specific messages. Here the
            // gamut result is added whether or not it succeeded, and the isCorrect flag is not
            // read.
            if (!string.IsNullOrEmpty(mxn.ContoneProfile))
            {
                if (!File.Exists(mxn.ContoneProfile))
                {
                    string printers, papers;
                    this.GetPrinterAndPaperNames(det, out printers, out papers);

                    var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                        Properties.Resources.ConsistencyCheck_MXNStandardContoneProfileNotFound_Short, mxn.ContoneProfile, det.ParentStandard.Name);

                    var message = string.Format(Properties.Resources.
                        ConsistencyCheck_MXNStandardContoneProfileNotFound,
                        mxn.ContoneProfile, det.ParentStandard.Name, printers, papers);

                    var part = QuarorioResultFactory.GetCustomError(shortMessage);
                    part.Tag = message;
                    part.Result = new InvalidFileResultArg(mxn.ContoneProfile);
                    result.NestedResults.Add(part);
                }
                else
                {
                    bool isCorrect;
                    IQuarorioResult singleResult = this._checkInternalGamut.Check(mxn.ContoneProfile, out isCorrect);

                    result.NestedResults.Add(singleResult);

                    uint hfChecksum = 0;
                    // A null parameter set is reported with a fixed English text, and no checksum
                    // comparison is made for this profile.
                    ProfileCOMInfo.OutputParams profileInfo = this._interop.HFTools.ProfileAccess.GetProfileParams(this._productInfo, mxn.ContoneProfile);

                    if (profileInfo == null)
                    {
                        String message = String.Format("Failed to get profiles parameters for: {0}", mxn.ContoneProfile);
                        singleResult = QuarorioResultFactory.GetCustomError(message);
                        singleResult.Tag = message;
                        singleResult.Result = new InvalidFileResultArg(mxn.ContoneProfile);
                        result.NestedResults.Add(singleResult);
                    }
                    else
                    {
                        hfChecksum = profileInfo.GetChecksum();
                        // A stored checksum that differs from the file's gives an error whose
                        // short message shows the checksum read from the file.
                        if (mxn.CheckSumContone != hfChecksum)
                        {
                            string printers, papers;
                            this.GetPrinterAndPaperNames(det, out printers, out papers);

                            singleResult = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(
                            Properties.Resources.ConsistencyCheck_MXNStandardContoneProfileChecksumError_Short, mxn.ContoneProfile, hfChecksum.ToString()));
                            singleResult.Tag = string.Format( Properties.Resources.ConsistencyCheck_MXNStandardContoneProfileChecksumError,
                                    mxn.ContoneProfile, hfChecksum, printers, papers);
                            singleResult.Result = new InvalidFileResultArg(mxn.ContoneProfile);
                            result.NestedResults.Add(singleResult);
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(mxn.DotProofProfile))
            {
                // Dot-proof steps for MXN: a missing file gives a not-found error. An existing
                // file gets the gamut result added unconditionally, then the parameter read and
                // the checksum comparison.
                if (!File.Exists(mxn.DotProofProfile))
                {
                    string printers, papers;
                    this.GetPrinterAndPaperNames(det, out printers, out papers);

                    var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                        Properties.Resources.ConsistencyCheck_MXNStandardDotProofProfileProfileNotFound_Short, mxn.DotProofProfile);

                    var message = string.Format(Properties.Resources.
                        ConsistencyCheck_MXNStandardDotProofProfileProfileNotFound, mxn.DotProofProfile, printers, papers);

                    var part = QuarorioResultFactory.GetCustomError(shortMessage);
                    part.Tag = message;
                    part.Result = new InvalidFileResultArg(mxn.DotProofProfile);
                    result.NestedResults.Add(part);

                }
                else
                {
                    bool isCorrect;
                    IQuarorioResult singleResult = this._checkInternalGamut.Check(mxn.DotProofProfile, out isCorrect);

                    result.NestedResults.Add(singleResult);

                    uint hfChecksum = 0;
                    ProfileCOMInfo.OutputParams profileInfo = this._interop.HFTools.ProfileAccess.GetProfileParams(this._productInfo, mxn.DotProofProfile);

                    if (profileInfo == null)
                    {
                        String message = String.Format("Failed to get profile parameters for: {0}", mxn.DotProofProfile);
                        singleResult = QuarorioResultFactory.GetCustomError(message);
                        singleResult.Tag = message;
                        singleResult.Result = new InvalidFileResultArg(mxn.DotProofProfile);
                        result.NestedResults.Add(singleResult);
                    }
                    else
                    {
                        hfChecksum = profileInfo.GetChecksum();


                        // Unlike the contone case, the short message names only the path, not the
                        // checksum read from the file.
                        if (mxn.CheckSumDotProof != hfChecksum)
                        {
                            string printers, papers;
                            this.GetPrinterAndPaperNames(det, out printers, out papers);

                            singleResult = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(
                                Properties.Resources.ConsistencyCheck_MXNStandardDotProofProfileChecksumError_Short, mxn.DotProofProfile));
                            singleResult.Tag = string.Format(Properties.Resources.
                                ConsistencyCheck_MXNStandardDotProofProfileChecksumError, mxn.DotProofProfile, hfChecksum, printers, papers);
                            singleResult.Result = new InvalidFileResultArg(mxn.DotProofProfile);
                            result.NestedResults.Add(singleResult);
                        }
                    }
                }
            }

            // check icc profile
            if (!string.IsNullOrEmpty(mxn.ICCCharacterizationProfile) && !File.Exists(mxn.ICCCharacterizationProfile))
            {
                string printers, papers;
                this.GetPrinterAndPaperNames(det, out printers, out papers);

                var shortMessage = CheckConsistencyMessagesTools.GetShortMessage(
                    Properties.Resources.ConsistencyCheck_MXNStandardICCCharProfileNotFound_Short, mxn.ICCCharacterizationProfile);

                var message = string.Format(Properties.Resources.
                    ConsistencyCheck_MXNStandardICCCharProfileNotFound, mxn.ICCCharacterizationProfile, printers, papers);

                var part = QuarorioResultFactory.GetCustomError(shortMessage);
                part.Tag = message;
                part.Result = new InvalidFileResultArg(mxn.ICCCharacterizationProfile);
                result.NestedResults.Add(part);
            }

            return QuarorioResultFactory.CorrectResult(result);
        }

        /// <summary>
        /// Gets the printer name and paper type for standard error messages.
        /// </summary>
        /// <param name="det"></param>
        /// <param name="printerString"></param>
        /// <param name="paperString"></param>
        private void GetPrinterAndPaperNames(StandardDetail det, out string printerString, out string paperString)
        {
            // Rebuilds the container collection on every call and turns its printer and paper
            // GUIDs into name strings through EntityUtils. It is called only where an error
            // message is being built.
            ICaliContainerCollection collection = det.GetCaliContainerCollection(_caliPool);
            List<Guid> supported = collection.GetSupportedPrinterTypes();
            List<Guid> paperTypes = collection.GetSupportedPaperTypes();
            printerString = EntityUtils.GetPrinterTypeNames(_printerTypePool, supported);
            paperString = EntityUtils.GetPaperTypeNames(_paperPool, paperTypes);
        }

        /// <summary>
        /// Obtains the used profile based on the xml data
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private IProfileBase GetUsedProfileBase(StandardDetail entity)
        {
            // Parses the detail's XML into all three property kinds and returns the first one
            // marked in use, in the order MX, ICC, MXN. It returns null when none is in use.
            MxProperties mx = new MxProperties();
            IccProperties icc = new IccProperties();
            MxnProperties mxn = new MxnProperties();

            mx.SetXml(entity.MX);
            
            IccProfiles iccAll = new IccProfiles();
            iccAll.SetXml(entity.ICC);

            // This is an ICC Profile made in a MXN
            if (!string.IsNullOrEmpty(iccAll.InputProfile) && iccAll.InputProfile.ToLowerInvariant().EndsWith(".mxn"))
            {
                mxn.InUse = iccAll.InUse;
                mxn.ContoneProfile = iccAll.InputProfile;
                mxn.OutputProfile = iccAll.InputProfile;
            }
            else // This is an ICC, fill properties ICC and MXN
            {
                // Otherwise the ICC properties and the MXN properties are filled from their own
                // XML.
                icc.SetXml(entity.ICC);
                mxn.SetXml(entity.MXNProfile);
            }

            // MX wins even when ICC or MXN is also marked in use, so a detail's profile kind
            // follows this fixed order.
            if (mx.InUse)
                return mx;

            if (icc.InUse)
                return icc;

            if (mxn.InUse)
                return mxn;

            // No profile kind in use: callers run no profile checks for this detail and report
            // success.
            return null;
        }

        #endregion

        #endregion

    }
}
