/*
 * Creates connections to an OpenColor MCP service and wraps the service calls used to build and
 * publish output conditions, download charts and output condition packages, and read projects and
 * colors. OpenColorService builds an McpService from a connection string, the dongle id and a
 * delegate that keeps service info in the common database. It then wraps that service with the
 * reserved profiles folder in an OpenColorServiceEnv. OpenColorConnection uses that environment
 * for every call, places downloads in per-id subfolders of the folder, and removes the temporary
 * zip and XML files afterwards. TryConnect adds a connection test before handing out a connection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using BasicTools.Logging;
using QUARORIO.CP.Dialogs;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.CPTypes.System;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.McpProxy;
using QUARORIO.McpProxy.Definitions;
using QUARORIO.Shared.Tools.ExportImportTool;

namespace QUARORIO.CP
{
    [Log("OpenColor")]
    public class OpenColorService : global::BasicTools.TraceBase<OpenColorService>, IOpenColorService
    {
        protected ICPSystemDefaults _systemDefaults;

        protected long _dongleId;

        protected QUARORIO.Db.IDbCommon _dbCommon;

        /// <summary>
        /// Values are kept as given, and ConnectIntern reads all three whenever a connection is
        /// built.
        /// </summary>
        public OpenColorService(ICPSystemDefaults systemDefaults, long dongleId, QUARORIO.Db.IDbCommon dbCommon)
        {
            _systemDefaults = systemDefaults;
            _dongleId = dongleId;
            _dbCommon = dbCommon;
        }

        /// <summary>
        /// Returns a plain OpenColorService with the same defaults, dongle id and database, so an
        /// override of Connect in a derived class does not carry over.
        /// </summary>
        public IOpenColorService CreateFromThis()
        {
            return new OpenColorService(_systemDefaults, _dongleId, _dbCommon);
        }

        /// <summary>
        /// Connect to OpenColor service.
        /// </summary>
        public IOpenColorConnection Connect(out string errorMessage)
        {
            // Uses the sync server string from the system defaults; an empty value yields null and
            // the connection-failed message.
            return Connect(_systemDefaults.SyncOpenColorServer, out errorMessage);
        }

        /// <summary>
        /// Simulate Connect to OpenColor service.
        /// </summary>
        public IOpenColorConnection SimulateConnect(out string errorMessage)
        {
            // Goes through the same path as Connect with a fixed test server string, so no
            // connection test is made here.
            return Connect("http://test:8080", out errorMessage);
        }

        /// <summary>
        /// Connect to OpenColor service.
        /// </summary>
        /// <param name="connection">MCP connection string</param>
        /// <param name="errorMessage">Out param with the connection error</param>
        public virtual IOpenColorConnection Connect(string connection, out string errorMessage)
        {
            // Virtual so that a derived service can cache or replace connections; this version
            // builds a new, untested connection on every call.
            return this.ConnectIntern(connection, out errorMessage);
        }

        /// <summary>
        /// Returns null with a localized message when the string is null or empty; otherwise it
        /// sets errorMessage to empty and returns a connection without contacting the server.
        /// </summary>
        private OpenColorConnection ConnectIntern(string connection, out string errorMessage)
        {
            if (string.IsNullOrEmpty(connection))
            {
                errorMessage = Resources.ApplicationEvent_ConnectionToOpenColorFailed;
                return null;
            }

            // The MCP service reads and stores info through this delegate: dbReadInfo returns the
            // value read from _dbCommon into token, or an empty string for null; dbWriteInfo
            // writes only a non-null token; every other action returns an empty string.
            var refs = new McpService.DbOperationDelegate((action, id, key, token) =>
            {
                if (action == "dbReadInfo")
                {
                    _dbCommon.ReadDbInfo(id, key, out token);
                    return token ?? String.Empty;
                }
                else if (action == "dbWriteInfo")
                {
                    if (token != null)
                    {
                        _dbCommon.WriteDbInfo(id, key, token);
                    }
                }
                return String.Empty;
            });
            var service = new McpService(connection, _dongleId, refs);
            if (service == null)
            {
                string message = Resources.ErrMsg_McpCreate_WrongParams;
                errorMessage = message;
                return null;
            }

            errorMessage = string.Empty;
            // The reserved profiles folder becomes the environment's job temp folder, under which
            // downloads get per-id subfolders.
            return new OpenColorConnection(new OpenColorServiceEnv(service, _systemDefaults.OpenColorProfilesReservedFolderPath));
        }

        /// <summary>
        /// Both a build failure and a failed Test leave connection null; it is assigned only after
        /// a successful Test.
        /// </summary>
        public virtual IQuarorioResult TryConnect(string connectionStr, out IOpenColorConnection connection)
        {
            connection = null;
            string errorMessage;
            OpenColorConnection conn = this.ConnectIntern(connectionStr, out errorMessage);
            // A non-empty message counts as failure even if a connection object came back.
            if (!String.IsNullOrEmpty(errorMessage) || conn == null)
            {
                return QuarorioResultFactory.GetCustomError(errorMessage);
            }

            // Test is the step that actually reaches the server.
            var result = conn.Test();
            if (!result.Succeeded)
            {
                return result;
            }
            connection = conn;

            return QuarorioResultFactory.GetSuccess();
        }
        //--------------------------------------------------------------------------------
        #region OpenColorConnection class
        [Log("OpenColor")]
        internal class OpenColorConnection : global::BasicTools.TraceBase<OpenColorConnection>, IOpenColorConnection
        {
            private OpenColorServiceEnv _env;

            internal OpenColorConnection(OpenColorServiceEnv env)
            {
                _env = env;
            }

            #region Getters/Setters

            /// <summary>
            /// Gets the source path.
            /// </summary>
            /// <value>The source path.</value>
            public string SourcePath
            {
                get { return _env.SourcePath; }
            }

            public IOpenColorTaskFactory Tasks
            {
                // A new task factory is made on each read, and every factory shares this
                // connection's environment.
                get { return new McpTaskFactory(_env); }
            }
            #endregion

            #region IOpenColorConnection methods

            /// <summary>
            /// Maps a false TestConnection to the wrong-parameters message and an exception to an
            /// error result, so exceptions from the service call do not leave Test.
            /// </summary>
            public IQuarorioResult Test()
            {
                try
                {
                    if (!_env.Service.TestConnection())
                    {
                        return QuarorioResultFactory.GetCustomError(Resources.ErrMsg_McpCreate_WrongParams);
                    }
                }
                catch (Exception ex)
                {
                    return QuarorioResultFactory.GetErrorFromException(ex);
                }
                return QuarorioResultFactory.GetSuccess();
            }

            /// <summary>
            /// Create/Update an output condition.
            /// </summary>
            /// <param name="data">Data used for creating/updating the output condition.</param>
            /// <param name="errorMessage">Error message.</param>
            /// <returns>Id of the OC</returns>
            public Guid CreateOutputCondition(OutputConditionCreationData data, out string errorMessage)
            {
                // Both temp files get GUID names in the system temp folder. The service later
                // receives a single directory, which serves for both files because they sit in the
                // same place.
                var tmpFilePath = Path.GetTempPath();
                var xmlFileName = Path.Combine(tmpFilePath, Guid.NewGuid().ToString() + ".xml");
                tmpFilePath = Path.GetTempPath();
                var measureFilePath = Path.Combine(tmpFilePath, Guid.NewGuid().ToString() + ".txt");
                Trace(TraceLevels.Information, "CreateOutputCondition " + xmlFileName);
                Trace(TraceLevels.Information, "CreateOutputCondition " + measureFilePath);
                try
                {
                    // The service finds the measurement through the file name stored in data, so
                    // CGATSFile must be set before serializing; this also changes the caller's
                    // object.
                    File.WriteAllText(measureFilePath, data.MeasuredCGATSData);
                    data.CGATSFile = Path.GetFileName(measureFilePath);
                    XmlSerializer xs = new XmlSerializer(typeof(OutputConditionCreationData));
                    using (var sw = new StringWriter())
                    {
                        xs.Serialize(sw, data);
                        var xml = sw.ToString();
                        // Escaped angle brackets in the XML are swapped for placeholders before
                        // writing, and GetOutputConditions reverses this on what comes back.
                        xml = this.TranslateTo(xml);
                        // Written as big-endian UTF-16.
                        File.WriteAllText(xmlFileName, xml, System.Text.Encoding.BigEndianUnicode);
                    }
                    var guid = _env.Service.CreateOutputCondition(Path.GetDirectoryName(xmlFileName), Path.GetFileName(xmlFileName), data.CGATSFile, out errorMessage);
                    Trace(TraceLevels.Information, "CreateOutputCondition " + guid.ToString() + " " + errorMessage);
                    return guid;
                }
                finally
                {
                    // At Verbose trace level both temp files are kept for inspection; otherwise
                    // they are deleted, even when the service call throws.
                    if (this.GetTraceLevel() != System.Diagnostics.TraceLevel.Verbose)
                    {
                        if (!String.IsNullOrEmpty(xmlFileName) && File.Exists(xmlFileName))
                        {
                            File.Delete(xmlFileName);
                        }
                        if (!String.IsNullOrEmpty(measureFilePath) && File.Exists(measureFilePath))
                        {
                            File.Delete(measureFilePath);
                        }
                    }
                }
            }

            /// <summary>
            /// GetOutputConditionProgress
            /// </summary>
            /// <param name="id">id os the OC</param>
            public bool GetOutputConditionProgress(Guid id, out int progress, out string message)
            {
                // Status strings are compared after lowercasing: error returns false, success
                // forces progress to 100, idle forces 0, and any other status returns true with
                // the service's progress. Example: status Running with progress 40 returns true
                // and 40.
                progress = 0;
                string status;
                _env.Service.GetOutputConditionStatus(id, out progress, out status, out message);
                Trace(TraceLevels.Information, "GetOutputConditionProgress (" + status + "): " + message);
                if (status.ToLower() == "error")
                {
                    Trace(TraceLevels.Error, "GetOutputConditionProgress: Error state");
                    return false;
                }

                if (status.ToLower() == "success")
                {
                    Trace(TraceLevels.Information, "GetOutputConditionProgress: finished");
                    progress = 100;
                    return true;
                }

                if (status.ToLower() == "idle")
                {
                    Trace(TraceLevels.Information, "GetOutputConditionProgress: idle");
                    progress = 0;
                    return true;
                }
                return true;
            }

            /// <summary>
            /// CancelCreatingOutputCondition
            /// </summary>
            /// <param name="id">id of OC to cancel</param>
            public bool CancelCreatingOutputCondition(Guid id, out string errorMessage)
            {
                return _env.Service.CancelCreatingOutputCondition(id, out errorMessage);
            }

            public bool PublishOutputCondition(Guid id, out string errorMessage)
            {
                return _env.Service.PublishOutputCondition(id, out errorMessage);
            }

            public OpenColorProjectCollection GetProjects(string keywords, out string errorMessage)
           
            {
                try
                {
                    errorMessage = string.Empty;

                    // A null or empty reply counts as failure with a localized message; exceptions
                    // are logged and also yield null, with their message.
                    var jsonString = _env.Service.GetProjects(keywords);

                    if (string.IsNullOrEmpty(jsonString))
                    {
                        errorMessage = Resources.FileLoadServiceOpenColor_Error;
                        return null;
                    }

                    return OpenColorProjectCollection.Create(jsonString);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    Logging.LogException(ex);
                }

                return null;

            }

            public OpenColorOutputConditionCollection GetOutputConditions(out string errorMessage)
            {
                try
                {
                    // An empty keyword filter is passed. On an empty reply null is returned, and
                    // errorMessage keeps whatever the service set.
                    var jsonString = _env.Service.GetOutputConditions("", out errorMessage);

                    if (String.IsNullOrEmpty(jsonString))
                    {
                        return null;
                    }

                    jsonString = this.TranslateFrom(jsonString);
                    return OpenColorOutputConditionCollection.Create(jsonString);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    Logging.LogException(ex);
                }

                return null;
                
            }

            /// <summary>
            /// Download a simulation chart for specified printerType
            /// </summary>
            /// <param name="printerTypeId">The printerType id.</param>
            /// <param name="measurement">OutputConditionMeasurement.</param>
            /// <param name="errorMessage">Out param for processing errors.</param>
            /// <returns>List with paths of the chart model pdf and templates. NULL if the printerType doesnt exist.</returns>
            public OpenColorChart DownloadChart(string printerTypeId, OutputConditionMeasurement measurement, out string errorMessage)
            {
                // Each download gets a fresh GUID subfolder of the job temp folder, which remains
                // after the call; only the zip is deleted in finally.
                var temporaryDirectory = _env.GetOCTempPath(Guid.NewGuid()); 
                var path = Path.Combine(temporaryDirectory, "downloadedcharts.zip");
                try
                {
                    errorMessage = String.Empty;
                    if (!_env.Service.GetChart(printerTypeId, measurement.OpenColorDevice, measurement.Mode, 
						path))
                    {
                        return null;
                    }

                    List<string> openFiles = new List<string>();
                    using (var zipHelper = new CachedZipHelper())
                    {
                        foreach (string unzipFilename in zipHelper.GetEntriesFromZip(path))
                        {
                            // Each entry must stay inside the folder before it is extracted; any
                            // entry that escapes or fails to unzip makes the whole call return
                            // null.
                            if (!IsInsideFolder(temporaryDirectory, unzipFilename) ||
                                !zipHelper.UnzipSingleFile(path, unzipFilename, temporaryDirectory, string.Empty))
                            {
                                return null;
                            }
                            // Only tpl and pdf entries are collected, matched on the lowercased
                            // name.
                            if (unzipFilename.ToLower().EndsWith("tpl") || unzipFilename.ToLower().EndsWith("pdf"))
                            {
                                openFiles.Add(Path.Combine(temporaryDirectory, unzipFilename));
                            }
                        }
                    }
                    //create a file name for each file with the right page number and page separator
                    var ocChart = new OpenColorChart();
                    ocChart.Path = temporaryDirectory;
                    foreach (string openFile in openFiles)
                    {
                        var ext = Path.GetExtension(openFile);
                        // Each file is renamed to chart_{n}pages_{name}, where n is half the
                        // number of collected files. Example: a.pdf, a.tpl, b.pdf and b.tpl give n
                        // = 2 and chart_2pages_a.pdf.
                        string newFileName = Path.Combine(temporaryDirectory,
                            String.Format("chart_{0}pages_{1}", openFiles.Count / 2,
                            Path.GetFileNameWithoutExtension(openFile)) + ext);
                        File.Move(openFile, newFileName);
                        if (ext.ToLower().EndsWith("tpl"))
                            ocChart.Templates.Add(newFileName);
                        if (ext.ToLower().EndsWith("pdf"))
                            ocChart.Charts.Add(newFileName);
                    }
                    // The page count is the number of pdf files, not the n used in the file names.
                    ocChart.PageNmber = ocChart.Charts.Count;
                    return ocChart;
                 }
                finally
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
            }

            /// <summary>
            /// Download an output condition
            /// </summary>
            /// <param name="oc">The OpenColorOutputCondition to download.</param>
            /// <param name="errorMessage">Out param for processing errors.</param>
            /// <returns>Path to the output condition file.</returns>
            public string DownloadOutputConditionFile(OpenColorOutputCondition oc, out string errorMessage)
            {
                errorMessage = String.Empty;
                // The zip gets a GUID name inside this output condition's per-id folder, which is
                // also the extraction target, so later downloads of the same id reuse that folder.
                var path = GetOutputConditionTempFileName(oc.ID);
                var targetPath = Path.GetDirectoryName(path);
                try
                {
                    if (!_env.Service.DownloadOutputCondition(oc.ID, path))
                    {
                        return null;
                    }

                    List<string> requiredFilenames = new List<string> { oc.Calibration, oc.FullGamut, oc.Gamut, oc.PrinterICC };
                    //No unzip needed when all required files already exist
                    if (!requiredFilenames.Exists(f => !File.Exists(Path.Combine(targetPath, f))))
                    {
                        return targetPath;
                    }

                    using (var zipHelper = new CachedZipHelper())
                    {
                        //Unzip the resources from the downloaded zip
                        foreach (string unzipFilename in zipHelper.GetEntriesFromZip(path))
                        {
                            if (!IsInsideFolder(targetPath, unzipFilename) ||
                                !zipHelper.UnzipSingleFile(path, unzipFilename, targetPath, string.Empty))
                            {
                                //Unzipping failure is assumed to be caused by a path that is too long
                                if ((targetPath.Length + unzipFilename.Length + 1) >= 260)
                                {
                                    throw (new Exception("Unable to install output condition '" + oc.Name + "'. Path too long for file '" + unzipFilename + "'. Destination folder is '" + targetPath + "'."));
                                }
                                return String.Empty; 
                            }
                        }
                    } // zipHelper
                    return targetPath;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    Logging.LogException(ex);
                    return null;
                }
                finally
                {
                    // The downloaded zip is removed on every path, including the early return when
                    // the files already exist.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
            }
            /// <summary>
            /// Get a specific Project
            /// </summary>
            /// <param name="id">Id of project</param>
            /// <param name="errorMessage">Errormessage</param>
            /// <returns>The Project</returns>
            public OpenColorProject GetProject(Guid id, out string errorMessage)
            {
                // A project is built only when the reply has content and the service reported no
                // error.
                string jsonDocument = _env.Service.GetSingleProject(id, out errorMessage); 
                if (!String.IsNullOrEmpty(jsonDocument) && String.IsNullOrEmpty(errorMessage))
                {
                    return OpenColorProject.Create(jsonDocument);
                }
                return null;
            }


            /// <summary>
            /// Get the color models and the L*a*b* values from the Standard Color Ranges of the Open Color Project with the provided ID
            /// </summary>
            /// <returns>A collection of colormodels and L*a*b* values</returns>
            public List<McpColorModel> GetColorModelsFromProjectID(System.Guid openColorProjectId)
            {
                // An empty id returns an empty list without calling the service.
                if (openColorProjectId == System.Guid.Empty)
                {
                    return new List<McpColorModel>();
                }

                McpColors temporaryColors = _env.Service.GetColors(openColorProjectId);

                List<McpColorModel> colorModels = new List<McpColorModel>();

                if (!temporaryColors.IsEmpty)
                {
                    // Colors are listed in the order alternative, exact match, raster fallback,
                    // and each becomes a model with its name, color value and Lab values.
                    List<McpColor> allColors = new List<McpColor>();
                    allColors.AddRange(temporaryColors.ColorsAlternative);
                    allColors.AddRange(temporaryColors.ColorsExactMatch);
                    allColors.AddRange(temporaryColors.ColorsRasterFallback);

                    foreach (var temporaryColor in allColors) {
                        McpColorModel modelToAdd = new McpColorModel();
                        modelToAdd.ColorName = temporaryColor.Name;
                        modelToAdd.ColorValue = temporaryColor.Color;
                        modelToAdd.Lab = temporaryColor.Lab;
                        colorModels.Add(modelToAdd);
                    }
                }
                return colorModels;
            }

            public string SendReportToOpenColorService(System.Guid projectID, System.Guid fileId, string xml)
            {
               return _env.Service.SendReportToOpenColorService(projectID, fileId, xml);
            }

            private string TranslateTo(string xml)
            {
                // Replaces escaped greater-than with one placeholder and escaped less-than with
                // another; TranslateFrom maps them back in the same pairing.
                return xml.Replace("&gt;", "%XMLEND%").Replace("&lt;", "%XMLSTART%");
            }

            private string TranslateFrom(string xml)
            {
                return xml.Replace("%XMLEND%", "&gt;").Replace("%XMLSTART%", "&lt;");
            }
            #endregion

            private string GetOutputConditionTempFileName(Guid id)
            {
                // GetOCTempPath creates the per-id folder if it is missing.
                return Path.Combine(_env.GetOCTempPath(id), Guid.NewGuid().ToString());
            }

            private static bool IsInsideFolder(string folder, string entryName)
            {
                try
                {
                    // The base folder is made absolute and given a trailing separator, so a
                    // sibling folder named out2 cannot pass a prefix check meant for out. Example:
                    // a base of C:\t\ and an entry of ..\x resolve to C:\x, which fails the check.
                    var baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                    if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        baseDir += Path.DirectorySeparatorChar;
                    }
                    var fullPath = Path.GetFullPath(Path.Combine(baseDir, entryName));
                    return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception)
                {
                    // Paths that cannot be resolved count as outside.
                    return false;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs an MCP service with the folder under which the per-output-condition and per-download
    /// subfolders are created.
    /// </summary>
    internal class OpenColorServiceEnv
    {
        public McpService Service;
        private string _jobTempFolder;

        public OpenColorServiceEnv(McpService srv, string jobTempFolder)
        {
            Service = srv;
            _jobTempFolder = jobTempFolder;
        }

        /// <summary>
        /// Gets the source path.
        /// </summary>
        /// <value>The source path.</value>
        public string SourcePath
        {
            get { return Service.BasePath; }
        }

        public string JobTempFolder
        {
            get { return _jobTempFolder; }   
        }

        public string GetOCTempPath(Guid id)
        {
            // With no folder configured, an empty string is returned and no directory is created.
            if (string.IsNullOrEmpty(_jobTempFolder))
            {
                return string.Empty;
            }
            // The subfolder is named after the id and created if missing, so repeated calls with
            // one id share it.
            var temporaryDirectory = Path.Combine(_jobTempFolder, id.ToString());
            if (!System.IO.Directory.Exists(temporaryDirectory))
            {
                System.IO.Directory.CreateDirectory(temporaryDirectory);
            }
            return temporaryDirectory;
        }
    }
}
