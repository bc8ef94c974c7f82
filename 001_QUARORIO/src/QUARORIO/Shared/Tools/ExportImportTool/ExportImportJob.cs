using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.Ftp;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// A job sent to a remote proofing site. Its package (&lt;job name&gt;.job, with the job, its
    /// images and, when required, the files of the images' proof standards) is written into the
    /// site's network location, or under &lt;app data&gt;/ExportImport/Upload and uploaded to the
    /// site's FTP server. The site is the remote site pool's site of RemoteSiteID, else the
    /// custom site that an image of the job names for export.
    /// </summary>
    [Log("ExportImport")]
    public class ExportImportJob : TraceBase<ExportImportJob>, IExportImportJob
    {
        private readonly ExportImportEngine _engine;

        public ExportImportJob(ExportImportEngine engine)
        {
            _engine = engine;
        }

        public IJob ImportExportJob { get; set; }

        public Guid RemoteSiteID { get; set; }

        public string RemoteSiteName { get; set; }

        public bool FullProofProfileRequired { get; set; }

        public bool UsePasswordProtection { get; set; }

        public string Password { get; set; }

        public bool DisableModificationAfterJobImport { get; set; }

        public bool EmbeddedUseCase { get; set; }

        internal void Upload()
        {
            IRemoteSiteLocation site = _engine.Pools.RemoteSitePool.GetRemoteSite(RemoteSiteID);
            if (site == null)
            {
                site = ImportExportJob.Images.Select(i => i.SourceImageDescription == null || i.SourceImageDescription.ProcessDefinition == null ? null
                    : i.SourceImageDescription.ProcessDefinition.RemoteSite).FirstOrDefault(r => r != null && r.ExportJobForRemoteProofing);
            }

            bool ftp = site != null && !string.IsNullOrEmpty(site.FtpServerUrl) && !string.IsNullOrEmpty(site.FtpUserName);
            if (!ftp && (site == null || string.IsNullOrEmpty(site.NetworkLocation)))
            {
                throw new InvalidOperationException(string.Format(Resources.ExportImport_NoRemoteSiteLocation, RemoteSiteName));
            }

            string folder = ftp ? Path.Combine(_engine.AppDataPath, "ExportImport", "Upload") : site.NetworkLocation;
            string package = Path.Combine(folder, ImportExportJob.Name + ".job");
            ExportImportTask.WritePackage(_engine, package, _engine.CP05Version, WriteEntity(), GetFiles());
            if (ftp)
            {
                FtpClient.Upload(site.FtpServerUrl, site.FtpUserName, package);
            }

            Trace(TraceLevels.General1, "Job " + ImportExportJob.Name + " sent to " + (ftp ? site.FtpServerUrl : site.NetworkLocation));
        }

        /// <summary>
        /// The job; a protected job carries the SHA-256 hash of the password, which the site
        /// checks the password it is given against.
        /// </summary>
        private XElement WriteEntity()
        {
            XElement job = new XElement("Job",
                new XElement("ID", ImportExportJob.ID),
                new XElement("Name", ImportExportJob.Name),
                new XElement("JobType", ImportExportJob.JobType),
                new XElement("Embedded", EmbeddedUseCase),
                new XElement("ReadOnly", DisableModificationAfterJobImport),
                new XElement("Images", ImportExportJob.Images.Select(i => new XElement("Image",
                    new XElement("ID", i.ID),
                    new XElement("Name", i.Name),
                    new XElement("StandardDetailID", i.ColorProcess == null ? Guid.Empty : i.ColorProcess.StandardDetailID)))));
            if (UsePasswordProtection)
            {
                using (SHA256 sha = SHA256.Create())
                {
                    job.Add(new XElement("Password", Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Password ?? string.Empty)))));
                }
            }

            return job;
        }

        /// <summary>
        /// The profiles and other files of the images' standard details, when required.
        /// </summary>
        private IEnumerable<string> GetFiles()
        {
            if (!FullProofProfileRequired)
            {
                return new string[0];
            }

            return ImportExportJob.Images.Where(i => i.ColorProcess != null).Select(i => _engine.Pools.StdPool.GetDetail(i.ColorProcess.StandardDetailID))
                .Where(d => d != null).SelectMany(FileLoadService.GetFileReferences);
        }
    }
}
