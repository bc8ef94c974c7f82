namespace QUARORIO.Nesting
{
    /// <summary>
    /// How a nesting template fills its sheets.
    /// </summary>
    public interface INestingStrategy
    {
        /// <summary>
        /// Whether each sheet holds a single image.
        /// </summary>
        bool IsSingleImage { get; }
    }
}
