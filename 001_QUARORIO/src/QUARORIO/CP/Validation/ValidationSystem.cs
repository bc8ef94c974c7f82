/*
 * Each failed check on an element adds one result. A job with no images fails, and so does an
 * image whose name is null or empty. Any other element gets an empty list.
 */
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CP.Validation.Interfaces;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.CP.Validation
{
    /// <summary>
    /// The checks of a job's elements: a job needs images, and an image names its file.
    /// </summary>
    public class ValidationSystem : IValidationSystem
    {
        /// <summary>
        /// An element that is both a job and an image gets both checks, so it can have two results.
        /// A null element fails both casts and gets an empty list.
        /// </summary>
        public IList<IValidatorResult<IJobElement>> Validate(IJobElement element)
        {
            List<IValidatorResult<IJobElement>> results = new List<IValidatorResult<IJobElement>>();
            IJob job = element as IJob;
            if (job != null && job.Images.Count == 0)
            {
                results.Add(new ValidatorResult<IJobElement>(element, QuarorioResultFactory.GetCustomError(Resources.Validation_JobHasNoImages)));
            }

            IImage image = element as IImage;
            if (image != null && string.IsNullOrEmpty(image.Name))
            {
                results.Add(new ValidatorResult<IJobElement>(element, QuarorioResultFactory.GetCustomError(Resources.Validation_ImageHasNoFile)));
            }

            return results;
        }
    }
}
