namespace QUARORIO.Tools.QuarorioResult
{
    /// <summary>
    /// Names the file that a failed result is about, so that the caller can fetch it.
    /// </summary>
    public class InvalidFileResultArg
    {
        public InvalidFileResultArg(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
