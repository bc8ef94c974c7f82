namespace QUARORIO.CPInterop
{
    /// <summary>
    /// The native colour engine, as it is handed on to the printer models.
    /// </summary>
    public interface IInterop
    {
        /// <summary>
        /// The engine's profile tools.
        /// </summary>
        HFTools HFTools { get; }
    }
}
