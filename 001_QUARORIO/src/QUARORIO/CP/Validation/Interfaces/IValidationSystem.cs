using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.CP.Validation.Interfaces
{
    /// <summary>
    /// Checks the elements of a job before it is printed or sent.
    /// </summary>
    public interface IValidationSystem
    {
        /// <summary>
        /// What the checks found on the element; empty when it passes.
        /// </summary>
        IList<IValidatorResult<IJobElement>> Validate(IJobElement element);
    }
}
