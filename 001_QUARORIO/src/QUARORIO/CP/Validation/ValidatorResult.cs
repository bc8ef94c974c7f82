/*
 * Pairs an element with the result a check gave it. ValidationSystem creates one for each failed
 * check, and both values are set only in the constructor.
 */
using QUARORIO.CP.Validation.Interfaces;
using QUARORIO.Interfaces.QuarorioResult;

namespace QUARORIO.CP.Validation
{
    /// <summary>
    /// What a validation found on one element.
    /// </summary>
    public class ValidatorResult<T> : IValidatorResult<T>
    {
        public ValidatorResult(T element, IQuarorioResult result)
        {
            Element = element;
            Result = result;
        }

        public T Element { get; private set; }

        public IQuarorioResult Result { get; private set; }
    }
}
