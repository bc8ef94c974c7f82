using System;
using System.Collections.Generic;
using System.IO;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.McpProxy.Definitions;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// The parameters of one OpenColor profile task. Its files go to a folder of its own, named
    /// by the task hash, under the job folder root.
    /// </summary>
    public class CPMcpProfileTaskData
    {
        public Guid projectId;
        public List<string> colorNames;
        public string outputGamut;
        public bool forPreview;
        public bool useNextGenProfiles;
        public bool paperTintSimulation;
        public bool preserveColorOrder;
        public string creationMeatadata;
        public ProofingType proofType;
        public Guid imageId;
        public string jobTempFolderRoot;
        public InkConfigs inkConfigs;
        public McpCxfData cxfData = new McpCxfData();
        public int taskHash;

        public CPMcpProfileTaskData()
        {
        }

        /// <summary>
        /// A copy with its own CxF data, so that changing the copy's leaves this one's as it is.
        /// </summary>
        public CPMcpProfileTaskData(CPMcpProfileTaskData other)
        {
            projectId = other.projectId;
            colorNames = other.colorNames;
            outputGamut = other.outputGamut;
            forPreview = other.forPreview;
            useNextGenProfiles = other.useNextGenProfiles;
            paperTintSimulation = other.paperTintSimulation;
            preserveColorOrder = other.preserveColorOrder;
            creationMeatadata = other.creationMeatadata;
            proofType = other.proofType;
            imageId = other.imageId;
            jobTempFolderRoot = other.jobTempFolderRoot;
            inkConfigs = other.inkConfigs;
            taskHash = other.taskHash;
            cxfData = new McpCxfData { Data = other.cxfData.Data, ImageId = other.cxfData.ImageId, UseCxf = other.cxfData.UseCxf, IsImported = other.cxfData.IsImported };
        }

        /// <summary>
        /// The colour names as the server takes them, separated by ';'.
        /// </summary>
        public string ColorString
        {
            get { return colorNames == null ? string.Empty : string.Join(";", colorNames); }
        }

        public string TaskPath
        {
            get { return Path.Combine(jobTempFolderRoot ?? string.Empty, taskHash.ToString()); }
        }

        public string GetFileName(int hash)
        {
            return hash + ".mxn";
        }
    }
}
