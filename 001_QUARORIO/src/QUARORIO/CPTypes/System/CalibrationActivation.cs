/*
 * Plugs calibration containers into the shared activation workflow: the base class walks each
 * container through a consistency check, a move to NotDownloaded, a check that referenced paper
 * and printer types are activated, and a file check, then calls SetActivationState. Containers
 * come from the container pool, and status changes are written to the database per container id.
 * On activation, a default printer calibration is created for each container that has none. Detail
 * checks depend on the parent's state: details of activated containers must have their files on
 * disk, while others only need non-empty paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.ConsistencyCheck;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.Db;
using CPTools.Controller.Consistency;
using QUARORIO.Tools.QuarorioResult;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CP.Printer;

namespace QUARORIO.CPTypes.System
{
	/// <summary>
	/// Class for the activation of calibrations.
	/// </summary>
	public class CalibrationActivation : Activation<CaliContainer>, ICalibrationActivation
	{
		#region Variables

		/// <summary>
		/// Container pool supplies the entities behind both Get overloads; the paper and printer
		/// type pools resolve ids to activation state and to display names for messages.
		/// </summary>
		private readonly ICaliContainerPool _caliPool;
		private readonly IPrinterTypePool _printerTypePool;
		private readonly IPaperPool _paperPool;

		/// <summary>
		/// Validates an initial calibration file, and is called only once that file is known to
		/// exist.
		/// </summary>
		private readonly InternalGamut _checkInternalGamut;
		/// <summary>
		/// Used with the printer calibration pool only after activation, to add a default printer
		/// calibration where none exists.
		/// </summary>
		private readonly IPrinterPool _printerPool;
		private readonly IPrinterCalibrationPool _printerCalibrationPool;
		/// <summary>
		/// Persists the activation status of each container by its id.
		/// </summary>
		private readonly IDbGUI _db;

		#endregion Variables

		#region Constructors

		public CalibrationActivation(ICaliContainerPool caliPool, InternalGamut checkInternalGamut,
			IPaperPool paperPool, IPrinterTypePool printerTypePool,
			IPrinterPool printerPool, IPrinterCalibrationPool printerCalibrationPool, IDbGUI db, IFileLoadService fileLoadService)
			: base(fileLoadService)
		{
			_caliPool = caliPool;
			_checkInternalGamut = checkInternalGamut;
			_paperPool = paperPool;
			_printerTypePool = printerTypePool;
			_printerPool = printerPool;
			_printerCalibrationPool = printerCalibrationPool;
			_db = db;
		}

		#endregion Constructors

		#region ToString

		/// <summary>
		/// Returns "CalibrationActivation"
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "CalibrationActivation";
		}
		#endregion ToString

		#region ICalibrationActivation Members

		/// <summary>
		/// Checks if a calibration container is fit for completion
		/// Checks if binding exists and the detaillist is not empty.
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public IQuarorioResult CheckCaliContainer(CaliContainer entity)
		{
			// A container without any binding fails at once and its details are not examined, so
			// it reports only this one error.
			if (entity.Bindings.Length < 1)
			{
				return QuarorioResultFactory.GetErrorFromException(new ArgumentException(string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoBinding, entity.Name)));
			}

			if (entity.DetailList.Values.Count <= 0)
			{
				string paperString = string.Empty;
				string printerString = string.Empty;

				// Bindings has at least one entry here, so both names get filled for the long
				// message.
				GetNamesFromBinding(entity.Bindings, ref paperString, ref printerString);

				IQuarorioResult error = QuarorioResultFactory.GetCustomError(string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerHasNoDetails_Short, entity.Name));
				// The error text stays short, and the Tag carries the long form naming printer and
				// paper types.
				error.Tag = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerHasNoDetails, entity.Name, printerString, paperString);

				return error;
			}

			return QuarorioResultFactory.GetSuccess();
		}

		/// <summary>
		/// Checks if needed file references exists
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public IQuarorioResult CheckFileReferences(CaliContainer entity)
		{
			// Containers that are not activated pass without checks, since file references are
			// only required once a container is active.
			if (entity.ActivationStatus != ActivationStatus.Activated) return QuarorioResultFactory.GetSuccess();

			// Referenced types are checked before files, so a missing paper or printer type is
			// reported without any disk access.
			IQuarorioResult result = this.CheckActiveEntityReferences(entity);

			if (!result.Succeeded) return result;

			return this.CheckFileReferencesIntern(entity);
		}

		/// <summary>
		/// Checks if a caliset detail is consistent
		/// </summary>
		/// <param name="det"></param>
		/// <returns></returns>
		public IQuarorioResult CheckContainerDetails(CaliContainerDetail det)
		{
			// An activated parent requires the detail's files to exist on disk; otherwise only the
			// paths must be set.
			if (det.ParentCaliContainer.ActivationStatus == ActivationStatus.Activated)
			{
				return CheckActiveContainerDetails(det);
			}
			
			return CheckContainerDetailsConsistency(det);
		}

		private IQuarorioResult CheckFileReferencesIntern(CaliContainer entity)
		{
			// An empty ICC path is accepted; only a path that is set but not on disk fails, and
			// the result carries that path as an InvalidFileResultArg.
			if (!String.IsNullOrEmpty(entity.PrinterICC) && !File.Exists(entity.PrinterICC))
			{
				IQuarorioResult result = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerPrinterICCMissing, entity.PrinterICC, entity.Name));
				result.Result = new InvalidFileResultArg(entity.PrinterICC);
				return result;
			}
			
			return QuarorioResultFactory.GetSuccess();
		}

		#endregion ICalibrationActivation Members

		#region Activation<CalibrationSetPool.CaliContainerClass> Members

		protected override List<CaliContainer> Get()
		{
			return _caliPool.Get();
		}

		protected override CaliContainer Get(Guid id)
		{
			return _caliPool.Get(id);
		}

		/// <summary>
		/// The base class runs this both before moving a container to NotDownloaded and when
		/// rechecking activated containers.
		/// </summary>
		protected override IQuarorioResult CheckConsistency(CaliContainer entity)
		{
			return CheckCaliContainer(entity);
		}

		/// <summary>
		/// If this fails, the base class skips the container with only a trace entry, so it stays
		/// NotDownloaded.
		/// </summary>
		protected override IQuarorioResult CheckConsistencyBeforeActivation(CaliContainer entity)
		{
			return CheckActiveEntityReferences(entity);
		}

		/// <summary>
		/// Gathers the ICC check and every detail's file check as nested results and lets
		/// CorrectResult derive the combined outcome, so one failing detail sends the container to
		/// file resolution.
		/// </summary>
		protected override IQuarorioResult CheckForActivation(CaliContainer entity)
		{
			IQuarorioResult result = QuarorioResultFactory.GetSuccess();

			IQuarorioResult paper = CheckFileReferencesIntern(entity);

			result.NestedResults.Add(paper);

			foreach (CaliContainerDetail det in entity.DetailList.Values)
			{
				paper = CheckActiveContainerDetails(det);
				result.NestedResults.Add(paper);
			}

			return QuarorioResultFactory.CorrectResult(result);
		}

		protected override void SetActivationState(List<CaliContainer> entities, ActivationStatus state)
		{
			// Returns without writing when the list is empty or every container already has the
			// target state, so repeated calls cause no database writes or calibration creation.
			if (entities.Count < 1) return;

			if (!entities.Any(x => x.ActivationStatus != state)) return;

			// All in-memory states are set first, then each container's state is written to the
			// database concurrently; an exception there reaches the base class's catch in
			// TryActivate.
			entities.ForEach(entity => entity.ActivationStatus = state);

			Parallel.ForEach(entities, entiy => _db.SetPrinterCaliContainerActivationStatus(entiy.ID, state));

			// Runs for every container in the list, including any already at the target state,
			// which is harmless because creation happens only when no calibration exists.
			if (state == ActivationStatus.Activated)
			{
				Parallel.ForEach(entities, CreateDefaultPrinterCalibrations);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Ids of details exempt from the gamut file checks, copied once into a static list shared
		/// by all instances.
		/// </summary>
		static readonly List<Guid> calisetDetailsWithoutGamutFiles = new List<Guid>(QUARORIO.CP.ConsistencyCheck.ConsistencyExclusions.CalisetDetailsWithoutGamutFiles);

		private void CreateDefaultPrinterCalibrations(CaliContainer caliContainer)
		{
			List<PrinterCali> calibrations = _printerCalibrationPool.Get(caliContainer);
			// Creating only when the pool returns none keeps repeated activations from adding
			// further default calibrations.
			if (calibrations.Count == 0)
			{
				_printerPool.CreateDefaultPrinterCali(caliContainer);
			}
		}

		private IQuarorioResult CheckActiveContainerDetails(CaliContainerDetail det)
		{
			IQuarorioResult result = QuarorioResultFactory.GetSuccess();

			CaliContainer cali = det.ParentCaliContainer;

			// A missing initial calibration file adds an error; an existing one is passed to the
			// internal gamut check and its result is kept as a nested result.
			if (!File.Exists(det.InitialCalibration))
			{
				string paperString = string.Empty;
				string printerString = string.Empty;

				GetNamesFromBinding(cali.Bindings, ref paperString, ref printerString);

				string message = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoInitCalibration, det.InitialCalibration, cali.Name, printerString, paperString);

				IQuarorioResult element = QuarorioResultFactory.GetCustomError(message);

				element.Tag = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoInitCalibration, det.InitialCalibration, cali.Name, printerString, paperString);

				result.NestedResults.Add(element);				
			}
			else
			{
				bool invalidGamut;
				IQuarorioResult einkopplung = _checkInternalGamut.Check(det.InitialCalibration, out invalidGamut);
				result.NestedResults.Add(einkopplung);
			}

			// Details whose id is in the exemption list skip every gamut file check.
			if (!calisetDetailsWithoutGamutFiles.Contains(det.ID))
			{
				// Gamut files are only required for containers flagged IsQUARORIOCaliContainer.
				if (cali.IsQUARORIOCaliContainer)
				{
					// An empty gamut path and a path not found on disk give distinct errors, and a
					// detail gets at most one of them.
					if (string.IsNullOrEmpty(det.GamutFile))
					{
						string paperString = string.Empty;
						string printerString = string.Empty;
						GetNamesFromBinding(cali.Bindings, ref paperString, ref printerString);

						IQuarorioResult error = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoGamutFileDefined_Short, cali.Name));
						error.Tag = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoGamutFileDefined, cali.Name, printerString, paperString);
						
						result.NestedResults.Add(error);
					}
					else if (!File.Exists(det.GamutFile))
					{
						string paperString = string.Empty;
						string printerString = string.Empty;
						GetNamesFromBinding(cali.Bindings, ref paperString, ref printerString);

						IQuarorioResult error = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerGamutFileMissing_Short, det.GamutFile, cali.Name));
						error.Tag = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerGamutFileMissing, det.GamutFile, cali.Name, printerString, paperString);
						
						result.NestedResults.Add(error);
					}
				}
			}

			return QuarorioResultFactory.CorrectResult(result);
		}

		private IQuarorioResult CheckContainerDetailsConsistency(CaliContainerDetail det)
		{
			IQuarorioResult result = QuarorioResultFactory.GetSuccess();

			CaliContainer cali = det.ParentCaliContainer;

			// Only emptiness is checked here, because containers that are not activated may not
			// have their files on disk yet.
			if (string.IsNullOrEmpty(det.InitialCalibration))
			{
				string paperString = string.Empty;
				string printerString = string.Empty;
				GetNamesFromBinding(cali.Bindings, ref paperString, ref printerString);

				string message = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoInitCalibration, det.InitialCalibration, cali.Name, printerString, paperString);

				IQuarorioResult element = QuarorioResultFactory.GetCustomError(message);

				element.Tag = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoInitCalibration, det.InitialCalibration, cali.Name, printerString, paperString);

				result.NestedResults.Add(element);
			}

			if (!calisetDetailsWithoutGamutFiles.Contains(det.ID))
			{
				// Same gamut rule as for activated containers but without the file existence
				// check.
				if (string.IsNullOrEmpty(det.GamutFile) && cali.IsQUARORIOCaliContainer)
				{
					string paperString = string.Empty;
					string printerString = string.Empty;
					GetNamesFromBinding(cali.Bindings, ref paperString, ref printerString);

					IQuarorioResult error = QuarorioResultFactory.GetCustomError(CheckConsistencyMessagesTools.GetShortMessage(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoGamutFileDefined_Short, cali.Name));
					error.Tag = string.Format(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_CaliContainerNoGamutFileDefined, cali.Name, printerString, paperString);

					result.NestedResults.Add(error);
				}
			}

			return QuarorioResultFactory.CorrectResult(result);
		}

		/// <summary>
		/// Passes when at least one supported paper type and at least one supported printer type
		/// resolve to activated entries; ids that resolve to null are ignored. Paper is checked
		/// first, so a container lacking both reports only the paper error.
		/// </summary>
		private IQuarorioResult CheckActiveEntityReferences(CaliContainer entity)
		{
			List<PaperTypeClass> paperTypes = entity.GetSupportedPaperTypes().ConvertAll(id => _paperPool.GetPaperType(id));

			if (!paperTypes.Exists(pt => pt != null && pt.ActivationStatus == ActivationStatus.Activated)) return QuarorioResultFactory.GetCustomError(QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_PaperNotFound);

			List<PrinterTypeSettings> printerTypes = entity.GetSupportedPrinterTypes().ConvertAll(id => _printerTypePool.GetTypeSettingsForPrinter(id));

			if (!printerTypes.Exists(pt => pt != null && pt.ActivationStatus == ActivationStatus.Activated))
			{
				string message = QUARORIO.Localized.Resources.Properties.Resources.ConsistencyCheck_PrinterNotFound;
				// Appends the names of resolved but inactive printer types, each after a space;
				// for inactive types A and B the message becomes the resource text followed by " A
				// B". Unresolved ids are not named.
				printerTypes.FindAll(pt => pt != null && pt.ActivationStatus != ActivationStatus.Activated).ConvertAll(pt => pt.Name).ForEach(s => message += " " + s);

				return QuarorioResultFactory.GetCustomError(message);
			}
			
			return QuarorioResultFactory.GetSuccess();
		}

		/// <summary>
		/// With no bindings both strings are left as passed in. With one binding the names are
		/// assigned directly. With several, each distinct paper and printer id is named once and
		/// joined with "; ", e.g. bindings (P1,R1),(P2,R1) give paper "P1name; P2name" and printer
		/// "R1name".
		/// </summary>
		private void GetNamesFromBinding(CaliContainer.Binding[] bindings, ref string paperString, ref string printerString)
		{
			if (bindings.Length == 1)
			{
				paperString = _paperPool.GetPaperTypeName(bindings[0].PaperType);

				printerString = _printerTypePool.GetPrinterTypeName(bindings[0].PrinterType);
			}
			else if (bindings.Length > 1)
			{
				List<Guid> paperIds = new List<Guid>();
				List<Guid> printerIds = new List<Guid>();

				foreach (CaliContainer.Binding binding in bindings)
				{
					if (!paperIds.Contains(binding.PaperType))
					{
						paperString += _paperPool.GetPaperTypeName(binding.PaperType) + "; ";
						paperIds.Add(binding.PaperType);
					}

					if (!printerIds.Contains(binding.PrinterType))
					{
						printerString += _printerTypePool.GetPrinterTypeName(binding.PrinterType) + "; ";
						printerIds.Add(binding.PrinterType);
					}
				}

				// The first binding always adds one entry ending in "; " to each string, so there
				// are always two trailing characters here to remove.
				paperString = paperString.Remove(paperString.Length - 2, 2);
				printerString = printerString.Remove(printerString.Length - 2, 2);
			}
		}

		#endregion PrivateMethods

	}
}
