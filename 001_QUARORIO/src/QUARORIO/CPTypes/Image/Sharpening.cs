namespace QUARORIO.CPTypes.Image
{
    /// <summary>
    /// The sharpening of an image. Stored in the job-element defaults as the Sharpening element.
    /// </summary>
    public class Sharpening
    {
    }
}
