using QUARORIO.CPTypes.ColorProcessing;

namespace QUARORIO.CPTypes.Helpers
{
    /// <summary>
    /// Questions about images.
    /// </summary>
    public static class ImageTool
    {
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
