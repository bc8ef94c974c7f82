using System;

namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// Progress of a search for updates or of their installation, in percent (0 to 100).
    /// </summary>
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public DownloadProgressChangedEventArgs(int percent)
        {
            ProgressPercent = percent;
        }

        public int ProgressPercent { get; private set; }
    }
}
