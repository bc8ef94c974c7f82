namespace QUARORIO.Util.Interfaces
{
    /// <summary>
    /// Turns stored paths with a path variable (e.g. "*CPAppData*\Defaults.xml") into absolute
    /// paths.
    /// </summary>
    public interface IPathTranslate
    {
        /// <summary>
        /// The folder the variable *CPAppData* stands for.
        /// </summary>
        string SystemPath { get; }

        bool TranslateToAbsolutePath(string path, ref string absolutePath, ref PathType type);
    }
}
