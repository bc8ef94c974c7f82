namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The description of an image file that carries an XMP packet.
    /// </summary>
    public interface IXMPSourceImageDescription : ISourceImageDescription
    {
        string Xmp { get; }
    }
}
