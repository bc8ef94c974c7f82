using System;

namespace QUARORIO.CPTypes.ExportImport
{
    /// <summary>
    /// An error of an export or import job.
    /// </summary>
    public class QuarorioExportImportErrorOcuredEventArgs : EventArgs
    {
        public QuarorioExportImportErrorOcuredEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The end of an export or import job, with its error (None when it succeeded).
    /// </summary>
    public class QuarorioExportImportJobFinishedEventArgs : EventArgs
    {
        public QuarorioExportImportJobFinishedEventArgs(QuarorioExportImportConstantsEnums.QuarorioExportImportError errorType, string message)
        {
            ErrorType = errorType;
            Message = message;
        }

        public QuarorioExportImportConstantsEnums.QuarorioExportImportError ErrorType { get; private set; }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Progress of an import job in percent (0 to 100).
    /// </summary>
    public class QuarorioExportImportProgressChangedEventArgs : EventArgs
    {
        public QuarorioExportImportProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; private set; }
    }
}
