// Stand-in for the profile access of the native colour engine's profile tools (not available
// here). It reads ICC-format profile files (MX profiles included): the checksum from the header
// (see ProfileCOMInfo.cs), the name of an MX profile's gamut file from its tag 'mxgf' (ICC
// 'text' type), and takes a gamut file as verified when it is an ICC-format file whose header
// states its own length.
using System;
using System.IO;
using System.Text;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.ProductInfo;

namespace QUARORIO.CPInterop
{
    /// <summary>
    /// Reads profiles and gamut files.
    /// </summary>
    public class ProfileAccess
    {
        /// <summary>
        /// The parameters of the profile; null when it can't be read.
        /// </summary>
        public ProfileCOMInfo.OutputParams GetProfileParams(IProductInfo productInfo, string profile)
        {
            ProfileCOMInfo info = WrapperFactorySingleton.Factory.CreateProfileCOMInfo();
            return info.GetProfileInfo(profile) ? new ProfileCOMInfo.OutputParams(info.Checksum) : null;
        }

        /// <summary>
        /// The gamut file the MX profile names, or "" when it names none.
        /// </summary>
        public string GetGammutFile(string profile)
        {
            byte[] data = File.ReadAllBytes(profile);
            if (data.Length < 132 || Encoding.ASCII.GetString(data, 36, 4) != "acsp")
            {
                throw new InvalidDataException("No profile: " + profile);
            }

            int count = ReadInt(data, 128);
            for (int i = 0; i < count && 144 + i * 12 <= data.Length; i++)
            {
                int entry = 132 + i * 12;
                int offset = ReadInt(data, entry + 4), size = ReadInt(data, entry + 8);
                if (Encoding.ASCII.GetString(data, entry, 4) == "mxgf" && size > 8 && offset + size <= data.Length)
                {
                    return Encoding.ASCII.GetString(data, offset + 8, size - 8).TrimEnd('\0');
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// True when the gamut file is whole.
        /// </summary>
        public bool VerifyGamutFile(string gamutFile)
        {
            byte[] header = new byte[128];
            using (FileStream file = File.OpenRead(gamutFile))
            {
                return file.Read(header, 0, header.Length) == header.Length && Encoding.ASCII.GetString(header, 36, 4) == "acsp"
                    && ReadInt(header, 0) == file.Length;
            }
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }
}
