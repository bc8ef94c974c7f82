namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The ICC profiles of a standard detail, under the name the standard pool reads them by; the
    /// same as IccProperties.
    /// </summary>
    public class IccProfiles : IccProperties
    {
    }
}
