using System;
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CP.Validation.Interfaces;
using QUARORIO.CPTypes.QuarorioResult;
using IBaseQuarorioResult = QUARORIO.Interfaces.QuarorioResult.IQuarorioResult;

namespace QUARORIO.Caching.Managers
{
    /// <summary>
    /// Operations on whole jobs.
    /// </summary>
    public static class JobManager
    {
        /// <summary>
        /// Validates the job and then each of its images. The findings are added to patchResults
        /// and nested in a new customResult, which is an error when one of them is; isError is
        /// set then. With stopAtFirstError the elements after the first one with an error are not
        /// checked. The result is an error only when the validation could not run.
        /// </summary>
        public static IBaseQuarorioResult CompleteValidation(IJob job, bool stopAtFirstError, IValidationSystem validationSystem, ref bool isError,
            ref IList<IValidatorResult<IJobElement>> patchResults, ref IBaseQuarorioResult customResult)
        {
            try
            {
                IQuarorioResult found = QuarorioResultFactory.GetSuccess();
                List<IJobElement> elements = new List<IJobElement> { job };
                elements.AddRange(job.Images);
                foreach (IJobElement element in elements)
                {
                    foreach (IValidatorResult<IJobElement> result in validationSystem.Validate(element))
                    {
                        patchResults.Add(result);
                        found.NestedResults.Add(result.Result);
                        isError |= result.Result.IsError;
                    }

                    if (isError && stopAtFirstError)
                    {
                        break;
                    }
                }

                customResult = QuarorioResultFactory.CorrectResult(found);
            }
            catch (Exception ex)
            {
                return QuarorioResultFactory.GetErrorFromException(ex);
            }

            return QuarorioResultFactory.GetSuccess();
        }
    }
}
