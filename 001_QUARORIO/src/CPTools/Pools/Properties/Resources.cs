using System.IO;

namespace CPTools.Pools.Properties
{
    /// <summary>
    /// Files that ship inside the program.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The default configuration file, which the system settings copy into the app-data
        /// folder when it is missing there or invalid.
        /// </summary>
        public static byte[] ColorProof_exe_config
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("CPTools.Pools.Properties.ColorProof.exe.config"))
                using (MemoryStream bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }
}
