namespace QUARORIO.CPTypes.QuarorioResult
{
    /// <summary>
    /// The result type under the name the CPTypes files use; it is the base
    /// QUARORIO.Interfaces.QuarorioResult.IQuarorioResult.
    /// </summary>
    public interface IQuarorioResult : QUARORIO.Interfaces.QuarorioResult.IQuarorioResult
    {
    }
}
