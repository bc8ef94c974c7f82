// Stand-in for the client library of the OpenColor / MCP profile server (QUARORIO.McpProxy),
// which can't be had here: one profile calculation on the server. The colours asked for must be
// colours of the project (or of the image's project of imported CxF inks); the calculation moves
// on by half each time its status is asked, and the finished profile is a plain placeholder file.
// See McpService.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.McpProxy.Definitions;

namespace QUARORIO.McpProxy
{
    /// <summary>
    /// A profile for the colours of an image, calculated from a project of the server.
    /// </summary>
    public class McpProfileTask
    {
        protected McpService _service;

        private readonly Guid _projectId;
        private readonly List<string> _colors;
        private readonly string _outputGamut;
        private readonly bool _paperTintSimulation;
        private readonly McpCxfData _cxfData;
        private int _progress = -1;
        private bool _cancelled;

        public McpProfileTask(McpService service, Guid projectId, string colorString, string outputGamut, int taskHash, bool forPreview,
            bool useNextGenProfiles, bool paperTintSimulation, bool preserveColorOrder, string creationMetadata, ProofingType proofType,
            McpCxfData cxfData, InkConfigs inkConfigs)
        {
            _service = service;
            _projectId = projectId;
            _colors = colorString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            _outputGamut = outputGamut;
            _paperTintSimulation = paperTintSimulation;
            _cxfData = cxfData;
            ForPreview = forPreview;
            Id = Guid.NewGuid();
            Name = outputGamut + " (" + colorString + ")";
            Images = new Dictionary<Guid, string> { { cxfData.ImageId, Name } };
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public Dictionary<Guid, string> Images { get; private set; }

        public bool ForPreview { get; private set; }

        /// <summary>
        /// Calculates the preview profile at once.
        /// </summary>
        public bool CreatePreviewProfile(out string message)
        {
            if (!Check(out message))
            {
                return false;
            }

            _progress = 100;
            return true;
        }

        public bool StartProfileCreation(out string message)
        {
            if (!Check(out message))
            {
                return false;
            }

            _progress = 0;
            return true;
        }

        public bool GetProfileCreationStatus(ref string message, ref bool isFinished, ref string lastMessage)
        {
            if (_cancelled || _progress < 0)
            {
                lastMessage = _cancelled ? "Profile calculation cancelled" : "Profile calculation not started";
                return false;
            }

            _progress = Math.Min(100, _progress + 50);
            message = "Calculating profile " + _progress + "%";
            isFinished = _progress == 100;
            return true;
        }

        public void Cancel()
        {
            _cancelled = true;
        }

        /// <summary>
        /// Writes the calculated profile into the folder.
        /// </summary>
        public bool FinishProfileCreation(string folder, string fileName, out string message)
        {
            message = _cancelled ? "Profile calculation cancelled" : _progress < 100 ? "Profile calculation not finished" : string.Empty;
            if (message.Length > 0)
            {
                return false;
            }

            File.WriteAllText(Path.Combine(folder, fileName), "Placeholder MXN profile of project " + _projectId + " for " + string.Join(", ", _colors)
                + ", output " + _outputGamut + (_paperTintSimulation ? ", paper tint simulated" : string.Empty));
            return true;
        }

        /// <summary>
        /// When the project was last changed, as the server gives it (ISO 8601); null when the
        /// project is gone.
        /// </summary>
        public string GetProjectLastUpdate()
        {
            McpService.ProjectRecord project = _service.GetProject(_projectId.ToString());
            return project == null ? null : project.LastChange;
        }

        /// <summary>
        /// The colours must be colours of the project, or of the image's project when its CxF
        /// inks were imported.
        /// </summary>
        private bool Check(out string message)
        {
            McpService.ProjectRecord project = _service.GetProject((_cxfData.IsImported ? _cxfData.ImageId : _projectId).ToString());
            string missing = project == null ? null : _colors.FirstOrDefault(c => !project.Colors.Any(p => string.Equals(p.Name, c, StringComparison.OrdinalIgnoreCase)));
            message = project == null ? "Project " + _projectId + " not found" : missing != null ? "Colour " + missing + " is not in the project" : string.Empty;
            return message.Length == 0;
        }
    }
}
