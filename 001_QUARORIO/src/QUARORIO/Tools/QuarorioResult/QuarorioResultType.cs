namespace QUARORIO.Tools.QuarorioResult
{
    /// <summary>
    /// Kinds of error that QuarorioResultFactory.GetError describes with a message of its own.
    /// </summary>
    public enum QuarorioResultType
    {
        RuntimeError,
        CorruptedJob,
    }
}
