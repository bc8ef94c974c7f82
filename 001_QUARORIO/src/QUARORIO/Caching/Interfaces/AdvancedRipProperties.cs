namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The RIP's fonts, output folder, scale factor and base folder.
    /// </summary>
    public class AdvancedRipProperties
    {
        public bool AllowDefaultFont { get; set; }

        public string DefaultFontName { get; set; }

        public string DefaultFontDirectory { get; set; }

        public string RipOutputFolder { get; set; }

        public int ScaleFactor { get; set; }

        public string BaseDir { get; set; }
    }
}
