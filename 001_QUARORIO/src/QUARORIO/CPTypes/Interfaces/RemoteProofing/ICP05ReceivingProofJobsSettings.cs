/*
 * Declares two ways of receiving jobs, each switched by its own flag: downloading from an FTP
 * server into a download hot folder, and importing from an import hot folder. The Update methods
 * set groups of these properties in one call. The password and errors file paths are read-only, so
 * no Update method sets them.
 */
using System;
using System.IO;

namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// The settings for receiving proof jobs from remote sites: automated import from an FTP
    /// server or a hot folder, and how imported jobs are handled.
    /// </summary>
    public interface ICP05ReceivingProofJobsSettings
    {
        event EventHandler<EventArgs> AutomatedJobImportFromFtpChanged;

        event EventHandler<EventArgs> AutomatedJobImportChanged;

        /// <summary>
        /// The dongle serial numbers themselves are held as one string in
        /// ManageDongleSerialNumbers.
        /// </summary>
        event EventHandler<EventArgs> DongleSerialNumbersEditInvoked;

        bool AutomatedJobImportFromFtp { get; set; }

        string FtpDownloadServerUrl { get; set; }

        int FtpDownloadPort { get; set; }

        string FtpDownloadUserName { get; set; }

        string FtpDownloadPassword { get; set; }

        int FtpDownloadNumberOfRetries { get; set; }

        string FtpDownloadTargetDir { get; set; }

        DirectoryInfo FtpDownloadHotFolderPath { get; set; }

        bool FtpDeleteJobAfterDownload { get; set; }

        /// <summary>
        /// Get-only, unlike the hot folder path above it, so callers cannot set it.
        /// </summary>
        FileInfo FtpDownloadHotFolderPasswordFilePath { get; }

        FileInfo FtpDownloadHotFolderErrorsFilePath { get; }

        bool ImportJobWithHotFolder { get; set; }

        DirectoryInfo ImportHotFolderPath { get; set; }

        DirectoryInfo DefaultBackupFolderPath { get; set; }

        FileInfo ImportHotFolderPasswordFilePath { get; }

        FileInfo ImportHotFolderErrorsFilePath { get; }

        ImportBigPaperSizeJobHandlings ImportJobsWithBigPaperSize { get; set; }

        string ManageDongleSerialNumbers { get; set; }

        bool PutImportedRemoteProofJobsOnHeld { get; set; }

        void Init();

        /// <summary>
        /// Takes every FTP property except the two read-only file paths, in the same order as the
        /// properties.
        /// </summary>
        void UpdateJobImportFtpSettings(bool automatedJobImportFromFtp, string ftpDownloadServerUrl, int ftpDownloadPort, string ftpDownloadUserName,
            string ftpDownloadPassword, int ftpDownloadNumberOfRetries, string ftpDownloadTargetDir, DirectoryInfo ftpDownloadHotFolderPath,
            bool ftpDeleteJobAfterDownload);

        void UpdateJobImportFtpFunctionality(bool automatedJobImportFromFtp);

        /// <summary>
        /// This name has two overloads: this one sets the import flag and folder together, and the
        /// next one sets only the default backup folder.
        /// </summary>
        void UpdateHotfolderSettings(bool importJobWithHotfolder, DirectoryInfo importHotfolderPath);

        void UpdateHotfolderSettings(DirectoryInfo defaultBackupFolderPath);

        void UpdateJobImportFunctionality(bool importJobWithHotfolder);

        /// <summary>
        /// Sets the handling of oversized paper and the hold flag for imported jobs together.
        /// </summary>
        void UpdateImportJobHandling(ImportBigPaperSizeJobHandlings importJobsWithBigPaperSize, bool putImportedRemoteProofJobsOnHeld);
    }
}
