using System;
using System.IO;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.CPTypes.Helpers
{
    /// <summary>
    /// Questions about images.
    /// </summary>
    public static class ImageTool
    {
        /// <summary>
        /// True for the files the RIP rasterises: PostScript, EPS and PDF.
        /// </summary>
        public static bool IsRipCandidate(IImage img)
        {
            string extension = Path.GetExtension(img.Name);
            return string.Equals(extension, ".ps", StringComparison.OrdinalIgnoreCase)
                || string.Equals(extension, ".eps", StringComparison.OrdinalIgnoreCase)
                || string.Equals(extension, ".pdf", StringComparison.OrdinalIgnoreCase);
        }
    }
}
