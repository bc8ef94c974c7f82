using QUARORIO.Interfaces.QuarorioResult;

namespace QUARORIO.CP.Validation.Interfaces
{
    /// <summary>
    /// What a validation found on one element.
    /// </summary>
    public interface IValidatorResult<T>
    {
        T Element { get; }

        IQuarorioResult Result { get; }
    }
}
