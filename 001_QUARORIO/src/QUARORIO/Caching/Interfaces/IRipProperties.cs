namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The settings of the PostScript/PDF RIP.
    /// </summary>
    public interface IRipProperties
    {
        AdvancedRipProperties AdvancedRipProperties { get; }
    }
}
