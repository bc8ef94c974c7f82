using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Activation;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.FileLoadService;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The server's file-load service: a file that an entity refers to and that is missing is
    /// looked for by its name in the program's app-data folder and its subfolders, and copied to
    /// where the entity expects it. The files found nowhere are traced and make the call fail.
    /// </summary>
    [Log("Update")]
    public class FileLoadService : TraceBase<FileLoadService>, IFileLoadService
    {
        private readonly string _appDataPath;

        public FileLoadService(string appDataPath)
        {
            _appDataPath = appDataPath;
        }

        public bool ResolveFileReferences(List<IEntity> entities, EventHandler<ActivationProgressChangedEventArgs> progress)
        {
            bool resolved = true;
            for (int i = 0; i < entities.Count; i++)
            {
                foreach (string file in GetFileReferences(entities[i]).Where(f => !string.IsNullOrEmpty(f) && !File.Exists(f)))
                {
                    string found = Directory.EnumerateFiles(_appDataPath, Path.GetFileName(file), SearchOption.AllDirectories).FirstOrDefault();
                    if (found == null)
                    {
                        Trace(TraceLevels.Error, $"{entities[i].ID}: the file {file} was not found.");
                        resolved = false;
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.Copy(found, file);
                    Trace(TraceLevels.Info, $"{entities[i].ID}: {found} copied to {file}.");
                }

                if (progress != null)
                    progress(this, new ActivationProgressChangedEventArgs((i + 1) * 100 / entities.Count));
            }

            return resolved;
        }

        /// <summary>
        /// The files of a calibration set, standard detail (of the profiles in use and of the
        /// standard's proof controls) or spot-colour detail; none for other entities.
        /// </summary>
        internal static IEnumerable<string> GetFileReferences(IEntity entity)
        {
            CaliContainer cali = entity as CaliContainer;
            if (cali != null)
            {
                return new[] { cali.PrinterICC }.Concat(cali.Details.SelectMany(d => new[] { d.InitialCalibration, d.GamutFile }));
            }

            SpotColorDetail spot = entity as SpotColorDetail;
            if (spot != null)
            {
                return new[] { spot.InputPath };
            }

            StandardDetail std = entity as StandardDetail;
            if (std == null)
            {
                return new string[0];
            }

            MxProperties mx = new MxProperties();
            mx.SetXml(std.MX);
            IccProperties icc = new IccProperties();
            icc.SetXml(std.ICC);
            MxnProperties mxn = new MxnProperties();
            mxn.SetXml(std.MXNProfile);
            List<string> files = new List<string>();
            if (mx.InUse)
                files.AddRange(new[] { mx.ContoneProfile, mx.DotProofProfile, mx.ICCCharacterizationProfile });
            if (icc.InUse)
                files.AddRange(new[] { icc.InputProfile, icc.OutputProfile });
            if (mxn.InUse)
                files.AddRange(new[] { mxn.ContoneProfile, mxn.DotProofProfile, mxn.ICCCharacterizationProfile });
            if (std.ParentStandard != null)
                files.AddRange(std.ParentStandard.StdProofControl.Values.Select(p => p.FilePathName));
            return files;
        }
    }
}
