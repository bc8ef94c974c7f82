using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    // Summary:
    //     Enumeration of task result values.
    [ComVisible(false)]
    public enum TaskResult
    {
        /// <summary>
        /// Zero is the default value, so a result that was never set reads as Unknown.
        /// </summary>
        Unknown = 0,
        Succeeded = 1,
        Failed = 2,
    }
}
