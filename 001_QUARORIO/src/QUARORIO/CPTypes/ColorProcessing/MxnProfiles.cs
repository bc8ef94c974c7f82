namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The MXN profiles of a standard detail, under the name the standard pool reads them by; the
    /// same as MxnProperties.
    /// </summary>
    public class MxnProfiles : MxnProperties
    {
    }
}
