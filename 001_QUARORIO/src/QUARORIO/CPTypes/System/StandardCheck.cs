using QUARORIO.CPInterop;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CPTypes.System
{
	/// <summary>
	/// Summary description for StandardCheck.
	/// </summary>
	public class StandardCheck: StandardActivation, IStandardActivation
	{
		public StandardCheck(IStandardPool stdPool, ICaliContainerPool caliPool, InternalGamut checkInternalGamut, QUARORIO.CPInterop.IInterop interop, IProductInfo productInfo, IPrinterTypePool printerTypePool, IPaperPool paperPool, IFileLoadService fileLoadService) :
			base(stdPool, caliPool, checkInternalGamut, interop, productInfo, printerTypePool, paperPool, fileLoadService)
		{

		}

		/// <summary>
		/// Standards that are not activated get only the consistency check. Activated ones must pass
		/// the pre-activation check, and its failure is returned unchanged before the active entity
		/// is checked.
		/// </summary>
		public IQuarorioResult CheckStandardDetail(QUARORIO.CP.Standard.StandardDetail det)
		{
			if (det.ActivationStatus != QUARORIO.CPTypes.ActivationStatus.Activated)
			{
				return CheckConsistency(det);
			}

			var result1 = CheckConsistencyBeforeActivation(det);
			if (!result1.Succeeded)
				return result1;
			
			return CheckActiveEntity(det);

		}

		public IQuarorioResult CheckProofControl(QUARORIO.CP.Standard.Standard std)
		{
			// Starts from success and attaches every proof-control result as a nested result
			// before handing the whole to CorrectResult.
			IQuarorioResult result = QuarorioResultFactory.GetSuccess();

			CheckProofControlIntern(std).ForEach(r => result.NestedResults.Add(r));

			return QuarorioResultFactory.CorrectResult(result);
		}
	}
}
