namespace QUARORIO.Util.Interfaces
{
    /// <summary>
    /// Turns stored paths with a path variable (e.g. "*CPAppData*\Defaults.xml") into absolute
    /// paths, and absolute paths into stored ones.
    /// </summary>
    public interface IPathTranslate
    {
        /// <summary>
        /// The folder the variable *CPAppData* stands for.
        /// </summary>
        string SystemPath { get; }

        bool TranslateToAbsolutePath(string path, ref string absolutePath, ref PathType type);

        /// <summary>
        /// Writes a path inside the folder of the variable <paramref name="type"/> as
        /// "*Variable*" and the rest; false when the variable has no folder or the path lies
        /// outside it.
        /// </summary>
        bool TranslateToRelativePath(string path, ref string relativePath, ref PathType type);

        /// <summary>
        /// The absolute path of a stored path that begins with a path variable; any other path
        /// comes back unchanged.
        /// </summary>
        string CombineSystemPath(string path);
    }
}
