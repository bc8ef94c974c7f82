/*
 * Defines activation handlers for paper types, printer types and spot color details, each built on
 * the generic Activation base with a file load service. Each handler fetches its entities by list
 * or by ID from its pool, answers three consistency hooks and writes a new activation status back
 * to the pool. The paper and printer hooks return success without inspecting the entity. The spot
 * color hooks check the input file type and path, and check the calibration containers looked up
 * in the container pool. SpotColorCheck makes those checks public and picks which one to run from
 * the detail's current activation status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Defines methods which can be used to activate and deactivate several entities.
    /// </summary>
    public class PaperTypeActivation : Activation<PaperSettings.PaperTypeClass>
    {
        /// <summary>
        /// This pool supplies paper types for lookup and receives them back after their status
        /// changes.
        /// </summary>
        private IPaperPool _paperPool;

        public PaperTypeActivation(IPaperPool paperPool, IFileLoadService fileLoadService) : base(fileLoadService)
        {
            this._paperPool = paperPool;
        }

        /// <summary>
        /// Wraps the pool's array in a new list, so the caller receives a list object separate from
        /// that array.
        /// </summary>
        protected override List<PaperSettings.PaperTypeClass> Get()
        {
            return new List<PaperSettings.PaperTypeClass>(this._paperPool.GetPaperTypesArray());
        }

        protected override PaperSettings.PaperTypeClass Get(Guid id)
        {
            return this._paperPool.GetPaperType(id);
        }

        /// <summary>
        /// This hook and the next two return success for every paper type without reading the
        /// entity.
        /// </summary>
        protected override IQuarorioResult CheckConsistency(PaperSettings.PaperTypeClass entity)
        {
            return QuarorioResultFactory.GetSuccess();
        }

        protected override IQuarorioResult CheckConsistencyBeforeActivation(PaperSettings.PaperTypeClass entity)
        {
            return QuarorioResultFactory.GetSuccess();
        }

        protected override IQuarorioResult CheckForActivation(PaperSettings.PaperTypeClass entity)
        {
            return QuarorioResultFactory.GetSuccess();
        }

        /// <summary>
        /// The status is first set on every entity object, and then the whole list is handed to the
        /// pool in one UpdatePapers call.
        /// </summary>
        protected override void SetActivationState(List<PaperSettings.PaperTypeClass> entities, ActivationStatus state)
        {
            entities.ForEach(delegate(PaperSettings.PaperTypeClass entity)
                                 {
                                     entity.ActivationStatus = state;
                                 });
            this._paperPool.UpdatePapers(entities);
        }

        public override string ToString()
        {
            return "PaperTypeActivation";
        }
    }

    /// <summary>
    /// Defines methods which can be used to activate and deactivate several entities.
    /// </summary>
    public class PrinterTypeActivation : Activation<QUARORIO.CPTypes.Printer.PrinterTypeSettings>
    {
        private IPrinterTypePool _printerTypePool;

        public PrinterTypeActivation(IPrinterTypePool printerTypePool, IFileLoadService fileLoadService)
            : base(fileLoadService)
        {
            this._printerTypePool = printerTypePool;
        }

        protected override List<QUARORIO.CPTypes.Printer.PrinterTypeSettings> Get()
        {
            return this._printerTypePool.GetTypeSettings();
        }

        protected override QUARORIO.CPTypes.Printer.PrinterTypeSettings Get(Guid id)
        {
            return this._printerTypePool.GetTypeSettingsForPrinter(id);
        }

        /// <summary>
        /// As with paper types, this hook and the next two return success for any printer type.
        /// </summary>
        protected override IQuarorioResult CheckConsistency(QUARORIO.CPTypes.Printer.PrinterTypeSettings entity)
        {
            return QuarorioResultFactory.GetSuccess();
        }

        protected override IQuarorioResult CheckConsistencyBeforeActivation(QUARORIO.CPTypes.Printer.PrinterTypeSettings entity)
        {
            return QuarorioResultFactory.GetSuccess();
        }

        protected override IQuarorioResult CheckForActivation(QUARORIO.CPTypes.Printer.PrinterTypeSettings entity)
        {
            return QuarorioResultFactory.GetSuccess();
        }

        protected override void SetActivationState(List<QUARORIO.CPTypes.Printer.PrinterTypeSettings> entities, ActivationStatus state)
        {
            entities.ForEach(delegate(QUARORIO.CPTypes.Printer.PrinterTypeSettings entity)
                                 {
                                     entity.ActivationStatus = state;
                                 });
            // The status is set on the objects first. The pool then receives only the list of
            // their IDs, not the objects themselves.
            this._printerTypePool.UpdateTypeSettingsForPrinter(entities.Select(x => x.ID).ToList());
        }

        public override string ToString()
        {
            return "PrinterTypeActivation";
        }
    }

    public class SpotColorActivation : Activation<QUARORIO.CP.SpotColors.SpotColorDetail>
    {
        /// <summary>
        /// The spot color pool supplies the details and stores their updated status. The container
        /// pool resolves the container IDs that a detail lists.
        /// </summary>
        ISpotColorPool _spotPool;
        ICaliContainerPool _caliPool;

        public SpotColorActivation(ISpotColorPool spotPool, ICaliContainerPool caliPool, IFileLoadService fileLoadService) : base(fileLoadService)
        {
            this._spotPool = spotPool;
            this._caliPool = caliPool;
        }

        public override string ToString()
        {
            return "SpotColorActivation";
        }
        /// <summary>
        /// Checks the listed container IDs in order and returns the first failure. An ID not in the
        /// pool gives the no-binding error with an empty name, and a container with zero bindings
        /// gives the same error with its name. An empty ID list succeeds.
        /// </summary>
        protected IQuarorioResult CheckCaliContainersInternal(QUARORIO.CP.SpotColors.SpotColorDetail det)
        {
            foreach (Guid id in det.CaliContainerIDs)
            {
                CP.CaliContainers.CaliContainer cali = this._caliPool.Get(id);
                if (cali == null)
                {
                    return QuarorioResultFactory.GetCustomError(String.Format(Resources.ConsistencyCheck_CaliContainerNoBinding, string.Empty));
                }
                if (cali.Bindings.Length < 1)
                {
                    return QuarorioResultFactory.GetCustomError(String.Format(Resources.ConsistencyCheck_CaliContainerNoBinding, cali.Name));
                }

            }
            return QuarorioResultFactory.GetSuccess();
        }

       
        protected override List<QUARORIO.CP.SpotColors.SpotColorDetail> Get()
        {
            return this._spotPool.GetDetail();
        }

        protected override QUARORIO.CP.SpotColors.SpotColorDetail Get(Guid id)
        {
            return this._spotPool.GetDetail(id);
        }

        protected override IQuarorioResult CheckConsistency(QUARORIO.CP.SpotColors.SpotColorDetail entity)
        {
            // A GMX_File detail passes here as long as InputPath is non-empty, and the file's
            // existence is not checked in this branch. Every other type goes through the input
            // file check and then the container check.
            if (entity.SpotSetType == SpotColors.SpotDbType.GMX_File)
            {
                if (String.IsNullOrEmpty(entity.InputPath))
                {
                    return QuarorioResultFactory.GetCustomError(CPTools.Controller.Consistency.CheckConsistencyMessagesTools.GetShortMessage(Resources.ConsistencyCheck_SpotFileNotFound_Short, string.Empty));
                }
                else
                {
                    return QuarorioResultFactory.GetSuccess();
                }
            }
            else
            {
                // For non-GMX types, only RemoteFile and BufferedRemoteFile fail here, with the
                // unsupported-type error, so they never reach the container check.
                IQuarorioResult result = CheckInputFileInternal(entity);
                if (result.IsError)
                {
                    return result;
                }

                return CheckCaliContainersInternal(entity);
            }
        }

        /// <summary>
        /// Succeeds only if at least one listed container exists and is activated. For example, IDs
        /// [x, y] where x is absent and y is deactivated fail, and so does an empty ID list.
        /// </summary>
        protected override IQuarorioResult CheckConsistencyBeforeActivation(QUARORIO.CP.SpotColors.SpotColorDetail entity)
        {
            bool notEmpty = false;
            foreach (Guid id in entity.CaliContainerIDs)
            {
                // A listed container ID that is not found in the pool is skipped.
                CP.CaliContainers.CaliContainer cali = _caliPool.Get(id);
                if (cali != null && cali.ActivationStatus == ActivationStatus.Activated)
                {
                    notEmpty = true;
                    break;
                }
            }
            if (!notEmpty)
            {
                return QuarorioResultFactory.GetCustomError(Resources.ConsistencyCheck_CaliSetNotFound);
            }

            return QuarorioResultFactory.GetSuccess();
        }

        protected override IQuarorioResult CheckForActivation(QUARORIO.CP.SpotColors.SpotColorDetail entity)
        {

            // Only the input file rules are applied here, and the containers are not looked at.
            IQuarorioResult result = CheckInputFileInternal(entity);
            if (!result.Succeeded)
            {
                return result;
            }
            return QuarorioResultFactory.GetSuccess();
        }

        /// <summary>
        /// Each detail is written back to the pool on its own, right after its status is set, with
        /// false as the second argument.
        /// </summary>
        protected override void SetActivationState(List<QUARORIO.CP.SpotColors.SpotColorDetail> entities, ActivationStatus state)
        {
            entities.ForEach(delegate(QUARORIO.CP.SpotColors.SpotColorDetail entity)
                                 {
                                     entity.ActivationStatus = state;
                                     _spotPool.UpdateSpotColorDetail(entity, false);
                                 });
        }

        /// <summary>
        /// A GMX_File detail fails if its file does not exist, and the error text includes the
        /// path. Remote and buffered remote types fail as unsupported, quoting the parent name and
        /// version joined by a space. All other types succeed.
        /// </summary>
        private IQuarorioResult CheckInputFileInternal(QUARORIO.CP.SpotColors.SpotColorDetail det)
        {
            if ((det.SpotSetType == SpotColors.SpotDbType.GMX_File) && (!global::System.IO.File.Exists(det.InputPath)))
            {
                return QuarorioResultFactory.GetCustomError(CPTools.Controller.Consistency.CheckConsistencyMessagesTools.GetShortMessage(Resources.ConsistencyCheck_SpotFileNotFound_Short, det.InputPath));
            }

            if ((det.SpotSetType == SpotColors.SpotDbType.BufferedRemoteFile )|| (det.SpotSetType == SpotColors.SpotDbType.RemoteFile ))
                {
                    return QuarorioResultFactory.GetCustomError(CPTools.Controller.Consistency.CheckConsistencyMessagesTools.GetShortMessage(Resources.ErrorMsg_SpotColorTypeNotSupported, det.ParentName + " " + det.Version));
                }

            return QuarorioResultFactory.GetSuccess();
        }

    }

    /// <summary>
    /// Makes the protected spot color checks callable through ISpotColorActivation.
    /// </summary>
    public class SpotColorCheck : SpotColorActivation, ISpotColorActivation
    {
        public SpotColorCheck(ISpotColorPool spotPool, ICaliContainerPool caliPool, IFileLoadService fileLoadService)
            : base(spotPool, caliPool, fileLoadService)
        {

        }

        public IQuarorioResult CheckInputFile(QUARORIO.CP.SpotColors.SpotColorDetail det)
        {
            // An activated detail must still have an activated container and pass the input file
            // rules. A detail in any other status gets the general consistency check, which for a
            // remote type fails on its type and for a GMX file only requires a non-empty path.
            if (det.ActivationStatus == ActivationStatus.Activated)
            {
                IQuarorioResult result = CheckConsistencyBeforeActivation(det);
                if (!result.Succeeded)
                {
                    return result;
                }

                return CheckForActivation(det);
            }
            else
            {
                return CheckConsistency(det);
            }
        }

        /// <summary>
        /// Passes straight through to the container binding check, independent of activation
        /// status.
        /// </summary>
        public IQuarorioResult CheckCaliContainers(CP.SpotColors.SpotColorDetail det)
        {
            return CheckCaliContainersInternal(det);
        }
    }
}
