// Stand-in for the native colour engine's profile reader (a COM component of the product's
// colour engine, not available here). It reads what the server asks of a profile from the ICC
// file's own 128-byte header: the colour space signature (bytes 16-19) and, as the checksum,
// the first four bytes of the profile ID (bytes 84-87).
using System;
using System.IO;
using System.Text;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The header data of one profile file.
    /// </summary>
    public class ProfileCOMInfo
    {
        /// <summary>
        /// The parameters of a profile as the profile tools read them.
        /// </summary>
        public class OutputParams
        {
            private readonly uint _checksum;

            public OutputParams(uint checksum)
            {
                _checksum = checksum;
            }

            public uint GetChecksum()
            {
                return _checksum;
            }
        }

        /// <summary>
        /// The four-character ICC colour space signature, e.g. "CMYK" or "RGB "; null until a
        /// profile was read.
        /// </summary>
        public string ColorSpaceSignature { get; private set; }

        public uint Checksum { get; private set; }

        /// <summary>
        /// Reads the header; false when the file is missing or is no ICC profile.
        /// </summary>
        public bool GetProfileInfo(string profilePath)
        {
            ColorSpaceSignature = null;
            Checksum = 0;
            if (string.IsNullOrEmpty(profilePath) || !File.Exists(profilePath))
            {
                return false;
            }

            byte[] header = new byte[128];
            using (FileStream file = File.OpenRead(profilePath))
            {
                if (file.Read(header, 0, header.Length) < header.Length || Encoding.ASCII.GetString(header, 36, 4) != "acsp")
                {
                    return false;
                }
            }

            ColorSpaceSignature = Encoding.ASCII.GetString(header, 16, 4);
            Checksum = (uint)(header[84] << 24 | header[85] << 16 | header[86] << 8 | header[87]);
            return true;
        }
    }
}
