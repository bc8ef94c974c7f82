namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// One change notification of the database; collector tasks carry them in batches.
    /// </summary>
    public class UpdateItem
    {
    }
}
