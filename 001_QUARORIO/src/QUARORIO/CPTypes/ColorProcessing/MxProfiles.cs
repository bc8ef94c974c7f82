namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The MX profiles of a standard detail, under the name the standard pool reads them by; the
    /// same as MxProperties.
    /// </summary>
    public class MxProfiles : MxProperties
    {
    }
}
