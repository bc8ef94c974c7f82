using System;
using System.IO;
using System.Security.Cryptography;

namespace QUARORIO.Cz.Network.Utility
{
    /// <summary>
    /// The checksum CoZone keeps for a file: the MD5 of its content as hex digits.
    /// </summary>
    public static class Checksum
    {
        public static string GetCheckSumForFile(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
