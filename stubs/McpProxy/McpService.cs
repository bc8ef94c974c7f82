// Stand-in for the client library of the OpenColor / MCP profile server (QUARORIO.McpProxy),
// which can't be had here, and for the server behind it. Each server it serves is a folder:
//   <server folder>/<host>_<port>/            the server at http://<host>:<port>; an address with
//                                             no folder is not reached
//     projects/<id>.json                      a project: {"ID","Name","LastChange" (ISO 8601),
//                                             "Colors":[{"Name","Color":"#RRGGBB","Lab":[L,a,b],
//                                             "Match":"exact"|"alternative"|"raster"}]}
//     outputconditions/<id>.json, <id>.txt    output conditions and the CGATS data they came from
//     reports/<project id>/<file id>.xml      reports sent to a project
// The server folder is the info row OpenColorServer/Folder read through the database callback,
// else OpenColorServer in the program's data folder. Where the real server computes a profile, a
// chart, output-condition files or a spot-colour database, it writes plain placeholder files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using QUARORIO.BasicTools;
using QUARORIO.Db;
using QUARORIO.McpProxy.Definitions;

namespace QUARORIO.McpProxy
{
    /// <summary>
    /// A connection to one OpenColor server, named by its address.
    /// </summary>
    public class McpService
    {
        /// <summary>
        /// Lets the service read ("dbReadInfo") and write ("dbWriteInfo") info rows of the
        /// program's database.
        /// </summary>
        public delegate string DbOperationDelegate(string action, string id, string key, string token);

        private readonly string _connection;
        private readonly string _serverFolder;

        public McpService(string connection, long dongleId, DbOperationDelegate dbOps)
        {
            _connection = connection;
            string root = dbOps("dbReadInfo", "OpenColorServer", "Folder", null);
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "OpenColorServer");
            }

            Uri uri;
            string name = Uri.TryCreate(connection, UriKind.Absolute, out uri) ? uri.Host + "_" + uri.Port : connection;
            _serverFolder = Path.Combine(root, string.Join("_", name.Split(Path.GetInvalidFileNameChars())));
        }

        /// <summary>
        /// This server speaks the OpenAPI V2 interface (CxF ink import, project deletion).
        /// </summary>
        public bool IsOpenAPIV2
        {
            get { return true; }
        }

        public string BasePath
        {
            get { return _connection; }
        }

        public bool TestConnection()
        {
            return Directory.Exists(_serverFolder);
        }

        /// <summary>
        /// The projects whose name holds one of the keywords (all for none) as a JSON array; empty
        /// when the server is not reached.
        /// </summary>
        public string GetProjects(string keywords)
        {
            if (!TestConnection())
            {
                return string.Empty;
            }

            string[] words = (keywords ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<ProjectRecord> projects = Files("projects", "*.json").Select(Read<ProjectRecord>)
                .Where(p => words.Length == 0 || words.Any(w => p.Name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            return ToJson(projects);
        }

        public string GetSingleProject(Guid id, out string errorMessage)
        {
            errorMessage = string.Empty;
            string path = ProjectPath(id.ToString());
            if (!TestConnection() || !File.Exists(path))
            {
                errorMessage = TestConnection() ? "Project " + id + " not found" : "Server " + _connection + " not reached";
                return string.Empty;
            }

            return File.ReadAllText(path);
        }

        /// <summary>
        /// The project's colours by match; null when the project is unknown.
        /// </summary>
        public McpColors GetColors(Guid projectId)
        {
            ProjectRecord project = GetProject(projectId.ToString());
            if (project == null)
            {
                return null;
            }

            McpColors colors = new McpColors();
            foreach (ColorRecord c in project.Colors)
            {
                McpColor color = new McpColor { Name = c.Name, Color = ColorTranslator.FromHtml(c.Color ?? "#000000"), Lab = c.Lab };
                (c.Match == "alternative" ? colors.ColorsAlternative : c.Match == "raster" ? colors.ColorsRasterFallback : colors.ColorsExactMatch).Add(color);
            }

            return colors;
        }

        /// <summary>
        /// Imports the objects of the CxF document as a project named by the image id: the
        /// project's colours and the CxF inks, each with the Lab values of its object (none when it
        /// has none) and the sRGB colour computed from them.
        /// </summary>
        public bool InkImport(McpCxfData cxfData, string projectId)
        {
            ProjectRecord project = GetProject(projectId);
            if (project == null || string.IsNullOrEmpty(cxfData.Data))
            {
                return false;
            }

            List<XElement> inks = XDocument.Parse(cxfData.Data).Descendants().Where(e => e.Name.LocalName == "Object" && e.Attribute("Name") != null).ToList();
            project.ID = cxfData.ImageId;
            project.Colors.AddRange(inks.Select(Ink));
            Write(ProjectPath(project.ID.ToString()), project);
            return inks.Count > 0;
        }

        public void DeleteProject(string projectId)
        {
            File.Delete(ProjectPath(projectId));
        }

        /// <summary>
        /// Creates an output condition from the creation XML (UTF-16, with &gt; and &lt; sent as
        /// %XMLEND% and %XMLSTART%) and the CGATS file it names, both in the folder.
        /// </summary>
        public Guid CreateOutputCondition(string folder, string xmlFileName, string cgatsFileName, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (!TestConnection())
            {
                errorMessage = "Server " + _connection + " not reached";
                return Guid.Empty;
            }

            string xml = File.ReadAllText(Path.Combine(folder, xmlFileName)).Replace("%XMLEND%", "&gt;").Replace("%XMLSTART%", "&lt;");
            string cgats = File.ReadAllText(Path.Combine(folder, cgatsFileName));
            List<string> lines = cgats.Split('\n').Select(l => l.Trim()).ToList();
            int begin = lines.IndexOf("BEGIN_DATA");
            int end = lines.IndexOf("END_DATA", begin + 1);
            if (begin < 0 || end < 0 || lines.GetRange(begin + 1, end - begin - 1).All(l => l.Length == 0))
            {
                errorMessage = "The CGATS file holds no measurement data";
                return Guid.Empty;
            }

            string name = (string)XDocument.Parse(xml).Root.Element("Name") ?? "Output condition";
            OutputConditionRecord oc = new OutputConditionRecord { ID = Guid.NewGuid(), Name = name, Status = "idle" };
            oc.Calibration = oc.ID + ".calibration";
            oc.FullGamut = oc.ID + "_full.gamut";
            oc.Gamut = oc.ID + ".gamut";
            oc.PrinterICC = oc.ID + ".icc";
            Directory.CreateDirectory(Path.Combine(_serverFolder, "outputconditions"));
            File.WriteAllText(Path.Combine(_serverFolder, "outputconditions", oc.ID + ".txt"), cgats);
            Write(OutputConditionPath(oc.ID), oc);
            return oc.ID;
        }

        /// <summary>
        /// Each poll moves a running output condition on by half: idle, running at 50, success at
        /// 100; a cancelled or unknown one is in error.
        /// </summary>
        public void GetOutputConditionStatus(Guid id, out int progress, out string status, out string message)
        {
            OutputConditionRecord oc = GetOutputCondition(id);
            message = string.Empty;
            if (oc == null)
            {
                progress = 0;
                status = "error";
                message = "Output condition " + id + " not found";
                return;
            }

            if (oc.Status == "idle" || oc.Status == "running")
            {
                oc.Progress = Math.Min(100, oc.Progress + 50);
                oc.Status = oc.Progress == 100 ? "success" : "running";
                Write(OutputConditionPath(id), oc);
            }

            progress = oc.Progress;
            status = oc.Status;
            message = oc.Status == "error" ? "Creation cancelled" : oc.Status;
        }

        public bool CancelCreatingOutputCondition(Guid id, out string errorMessage)
        {
            OutputConditionRecord oc = GetOutputCondition(id);
            errorMessage = oc == null ? "Output condition " + id + " not found" : oc.Status == "success" ? "Output condition already created" : string.Empty;
            if (errorMessage.Length > 0)
            {
                return false;
            }

            oc.Status = "error";
            Write(OutputConditionPath(id), oc);
            return true;
        }

        public bool PublishOutputCondition(Guid id, out string errorMessage)
        {
            OutputConditionRecord oc = GetOutputCondition(id);
            errorMessage = oc == null ? "Output condition " + id + " not found" : oc.Status != "success" ? "Output condition not created" : string.Empty;
            if (errorMessage.Length > 0)
            {
                return false;
            }

            oc.Published = true;
            Write(OutputConditionPath(id), oc);
            return true;
        }

        /// <summary>
        /// The created output conditions as a JSON array.
        /// </summary>
        public string GetOutputConditions(string filter, out string errorMessage)
        {
            errorMessage = TestConnection() ? string.Empty : "Server " + _connection + " not reached";
            if (errorMessage.Length > 0)
            {
                return string.Empty;
            }

            return ToJson(Files("outputconditions", "*.json").Select(Read<OutputConditionRecord>)
                .Where(oc => oc.Status == "success" && (string.IsNullOrEmpty(filter) || oc.Name.Contains(filter))).ToList());
        }

        /// <summary>
        /// Saves a zip with the output condition's calibration, gamut and printer profile files.
        /// </summary>
        public bool DownloadOutputCondition(Guid id, string zipPath)
        {
            OutputConditionRecord oc = GetOutputCondition(id);
            if (oc == null || oc.Status != "success")
            {
                return false;
            }

            WriteZip(zipPath, new[] { oc.Calibration, oc.FullGamut, oc.Gamut, oc.PrinterICC }, "Output condition " + oc.Name);
            return true;
        }

        /// <summary>
        /// Saves a zip with a chart (PDF) and its measurement template for the printer type,
        /// device and mode.
        /// </summary>
        public bool GetChart(string printerTypeId, string device, string mode, string zipPath)
        {
            Guid printerType;
            if (!TestConnection() || !Guid.TryParse(printerTypeId, out printerType))
            {
                return false;
            }

            string name = device + "_" + mode;
            WriteZip(zipPath, new[] { name + ".pdf", name + ".tpl" }, "Chart for printer type " + printerType + ", " + device + " " + mode);
            return true;
        }

        /// <summary>
        /// Stores the report with the project; the answer is empty when stored, else the reason.
        /// </summary>
        public string SendReportToOpenColorService(Guid projectId, Guid fileId, string xml)
        {
            if (GetProject(projectId.ToString()) == null)
            {
                return "Project " + projectId + " not found";
            }

            string folder = Path.Combine(_serverFolder, "reports", projectId.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileId + ".xml"), xml);
            return string.Empty;
        }

        /// <summary>
        /// Writes the spot-colour database of one CxF spot colour from its description (XML,
        /// UTF-16) and CxF file in the folder: a set named after the colour, not calibrated, with
        /// the colour in it, in the form of Db3Connector.Schema.
        /// </summary>
        public bool CreateCxfSpotColorDb(Guid projectId, string folder, string xmlFile, string cxfFile, string db3File, out string message)
        {
            message = string.Empty;
            if (!File.Exists(Path.Combine(folder, xmlFile)) || !File.Exists(Path.Combine(folder, cxfFile)))
            {
                message = "Spot colour description missing";
                return false;
            }

            string name = (string)XDocument.Load(Path.Combine(folder, xmlFile)).Root.Element("Name");
            string path = Path.Combine(folder, db3File);
            File.Delete(path);
            using (SqliteConnection db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
            using (SqliteCommand command = db.CreateCommand())
            {
                db.Open();
                command.CommandText = Db3Connector.Schema + "INSERT INTO SpotSets VALUES ($name, 0); INSERT INTO Colors VALUES ($name, $name, NULL);";
                command.Parameters.AddWithValue("$name", name);
                command.ExecuteNonQuery();
            }

            return true;
        }

        internal ProjectRecord GetProject(string projectId)
        {
            string path = ProjectPath(projectId);
            ProjectRecord project = TestConnection() && File.Exists(path) ? Read<ProjectRecord>(path) : null;
            if (project != null && project.Colors == null)
            {
                project.Colors = new List<ColorRecord>();
            }

            return project;
        }

        private string ProjectPath(string projectId)
        {
            return Path.Combine(_serverFolder, "projects", projectId + ".json");
        }

        private string OutputConditionPath(Guid id)
        {
            return Path.Combine(_serverFolder, "outputconditions", id + ".json");
        }

        private OutputConditionRecord GetOutputCondition(Guid id)
        {
            return TestConnection() && File.Exists(OutputConditionPath(id)) ? Read<OutputConditionRecord>(OutputConditionPath(id)) : null;
        }

        private IEnumerable<string> Files(string folder, string pattern)
        {
            string path = Path.Combine(_serverFolder, folder);
            return Directory.Exists(path) ? Directory.GetFiles(path, pattern) : new string[0];
        }

        private static void WriteZip(string zipPath, IEnumerable<string> names, string content)
        {
            using (FileStream file = File.Create(zipPath))
            using (ZipArchive zip = new ZipArchive(file, ZipArchiveMode.Create))
            {
                foreach (string name in names)
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    {
                        writer.Write("Placeholder: " + content + ", " + name);
                    }
                }
            }
        }

        internal static T Read<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        /// <summary>
        /// A CxF object as an ink: the L, A and B of its ColorCIELab element (D50) and the sRGB
        /// colour of them (through XYZ and the Bradford-adapted sRGB matrix); no colour without
        /// that element.
        /// </summary>
        private static ColorRecord Ink(XElement cxfObject)
        {
            ColorRecord ink = new ColorRecord { Name = (string)cxfObject.Attribute("Name"), Match = "exact" };
            XElement cieLab = cxfObject.Descendants().FirstOrDefault(e => e.Name.LocalName == "ColorCIELab");
            if (cieLab == null)
            {
                return ink;
            }

            ink.Lab = new[] { "L", "A", "B" }.Select(n => double.Parse(cieLab.Elements().First(e => e.Name.LocalName == n).Value, CultureInfo.InvariantCulture)).ToArray();
            Func<double, double> f = t => t > 6.0 / 29 ? t * t * t : 3 * (6.0 / 29) * (6.0 / 29) * (t - 4.0 / 29);
            double fy = (ink.Lab[0] + 16) / 116;
            double[] xyz = { 0.9642 * f(fy + ink.Lab[1] / 500), f(fy), 0.8249 * f(fy - ink.Lab[2] / 200) };
            double[][] toRgb = { new[] { 3.1338561, -1.6168667, -0.4906146 }, new[] { -0.9787684, 1.9161415, 0.0334540 },
                new[] { 0.0719453, -0.2289914, 1.4052427 } };
            IEnumerable<double> rgb = toRgb.Select(r => Math.Max(0, Math.Min(1, r[0] * xyz[0] + r[1] * xyz[1] + r[2] * xyz[2])))
                .Select(c => 255 * (c <= 0.0031308 ? 12.92 * c : 1.055 * Math.Pow(c, 1 / 2.4) - 0.055));
            ink.Color = "#" + string.Concat(rgb.Select(c => ((int)Math.Round(c)).ToString("X2")));
            return ink;
        }

        private static void Write<T>(string path, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, ToJson(value));
        }

        private static string ToJson<T>(T value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        [DataContract]
        internal class ProjectRecord
        {
            [DataMember] public Guid ID { get; set; }
            [DataMember] public string Name { get; set; }
            [DataMember] public string LastChange { get; set; }
            [DataMember] public List<ColorRecord> Colors { get; set; }
        }

        [DataContract]
        internal class ColorRecord
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public string Color { get; set; }
            [DataMember] public double[] Lab { get; set; }
            [DataMember] public string Match { get; set; }
        }

        [DataContract]
        private class OutputConditionRecord
        {
            [DataMember] public Guid ID { get; set; }
            [DataMember] public string Name { get; set; }
            [DataMember] public string Calibration { get; set; }
            [DataMember] public string FullGamut { get; set; }
            [DataMember] public string Gamut { get; set; }
            [DataMember] public string PrinterICC { get; set; }
            [DataMember] public int Progress { get; set; }
            [DataMember] public string Status { get; set; }
            [DataMember] public bool Published { get; set; }
        }
    }
}
