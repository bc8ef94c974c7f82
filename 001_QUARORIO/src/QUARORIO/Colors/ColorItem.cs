namespace QUARORIO.Colors
{
    /// <summary>
    /// One colour of a spot-colour list as the spot-colour browser shows it.
    /// </summary>
    public class ColorItem
    {
    }
}
