using System;
using System.Security.Cryptography;

namespace QUARORIO.BasicTools
{
    /// <summary>
    /// IDs made from other IDs.
    /// </summary>
    public static class GuidTools
    {
        /// <summary>
        /// One ID for the pair, always the same for the same pair in the same order.
        /// </summary>
        public static Guid CreateGuid(Guid first, Guid second)
        {
            byte[] pair = new byte[32];
            first.ToByteArray().CopyTo(pair, 0);
            second.ToByteArray().CopyTo(pair, 16);
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(pair));
            }
        }
    }
}
