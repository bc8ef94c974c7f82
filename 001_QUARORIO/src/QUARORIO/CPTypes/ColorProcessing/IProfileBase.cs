namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The profiles of one kind (MX, ICC or MXN) that a standard detail uses.
    /// </summary>
    public interface IProfileBase
    {
    }
}
