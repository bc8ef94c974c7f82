using System;
using System.IO;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorProcessing;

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

        /// <summary>
        /// An MX profile read as CMYK is a CMYK profile; any other is taken as RGB.
        /// </summary>
        public static MxProfileType GetMxProfileTypeFromProfileInfo(ProfileCOMInfo profileInfo)
        {
            return profileInfo.ColorSpaceSignature == "CMYK" ? MxProfileType.CMYK : MxProfileType.RGB;
        }

        /// <summary>
        /// The colour space of an ICC profile as read; NotDefined for any other than CMYK and RGB.
        /// </summary>
        public static ColorSpace GetICCColorSpaceFromProfileInfo(ProfileCOMInfo profileInfo)
        {
            switch (profileInfo.ColorSpaceSignature)
            {
                case "CMYK":
                    return ColorSpace.CMYK;
                case "RGB ":
                    return ColorSpace.RGB;
                default:
                    return ColorSpace.NotDefined;
            }
        }
    }
}
