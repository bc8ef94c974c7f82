/*
 * Outcome of a task, hidden from COM; Unknown is 0, so it is the default value.
 */
using System.Runtime.InteropServices;

namespace QUARORIO.Cloud.Publisher.Dispatcher
{
    [ComVisible(false)]
    public enum TaskResult
    {
        Unknown = 0,
        Succeeded = 1,
        Failed = 2
    }
}
