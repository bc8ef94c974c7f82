namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The scaling method the system uses.
    /// </summary>
    public enum ScaleOption
    {
        LOGEW,
    }
}
