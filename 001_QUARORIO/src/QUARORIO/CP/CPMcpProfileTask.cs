/*
 * Adapts the MCP profile task base class to ICPMcpProfileTask, turning its bool-and-message
 * outcomes into IQuarorioResult or MxnProfileResult values. The constructor hands every profile
 * setting from a CPMcpProfileTaskData to the base and keeps that data for the task folder, file
 * name and CxF details used later. After creation has run, FinishProfileCreation writes the
 * profile into the task folder. When the result carries CxF spot data, it also writes CxF and XML
 * files for each spot and has the service build a spot colour database file from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using QUARORIO.CP.Dialogs;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.McpProxy;

namespace QUARORIO.CP
{
    class CPMcpProfileTask : McpProfileTask, ICPMcpProfileTask
    {
        private CPMcpProfileTaskData _data;

        public CPMcpProfileTask(McpService service, CPMcpProfileTaskData data)
            : base(service,
                   data.projectId, 
                   data.ColorString, 
                   data.outputGamut, 
                   data.taskHash, 
                   data.forPreview, 
                   data.useNextGenProfiles, 
                   data.paperTintSimulation,
                   data.preserveColorOrder,
                   data.creationMeatadata,
                   data.proofType,
				   data.cxfData,
                   data.inkConfigs)
        {
			_data = data;
        }

        public ICPMcpProfileTask CreateNonPreviewTask(string outputGamut, bool useNextGenProfiles)
        {

            // The copy starts from this task's data, then drops the CxF payload and the preview
            // flag and takes the requested gamut and profile generation, so the new task builds a
            // full profile rather than a preview.
            var data = new CPMcpProfileTaskData(_data);
            data.cxfData.Data = string.Empty;
            data.forPreview = false;
            data.outputGamut = outputGamut;
            data.useNextGenProfiles = useNextGenProfiles;
                data.proofType = _data.proofType;
			// For imported CxF data the new task targets the project given by imageId instead of
			// the preview's projectId.
			if (data.cxfData.IsImported) {
				data.projectId = _data.imageId;
			}

            return new CPMcpProfileTask(_service, data);
        }

        public IQuarorioResult CreatePreviewProfile()
        {
            string message;

            // An empty service message falls back to the generic start error; otherwise the
            // message is embedded in the MCP_ServiceMessage text. StartProfileCreation below maps
            // its outcome the same way.
            if (!CreatePreviewProfile(out message))
            {
                if (string.IsNullOrEmpty(message))
                {
                    return QuarorioResultFactory.GetCustomError(Resources.ErrMsg_McpCreate_StartError);
                }
                return QuarorioResultFactory.GetCustomError(string.Format(Resources.MCP_ServiceMessage, message));
            }

            return QuarorioResultFactory.GetSuccess();     
        }

        public IQuarorioResult StartProfileCreation()
        {
            string message;

            if (!StartProfileCreation(out message))
            {
                if (string.IsNullOrEmpty(message))
                {
                    return QuarorioResultFactory.GetCustomError(Resources.ErrMsg_McpCreate_StartError);
                }
                return QuarorioResultFactory.GetCustomError(string.Format(Resources.MCP_ServiceMessage, message));
            }

            return QuarorioResultFactory.GetSuccess();
        }

        public void Cancel()
        {
            base.Cancel();
        }

        public MxnProfileResult FinishProfileCreation()
        {
            // The folder must exist before the base writes the profile file into it; the file name
            // is derived from this object's hash code, which is also passed to every
            // MxnProfileResult built below.
            if (!Directory.Exists(_data.TaskPath))
            {
                Directory.CreateDirectory(_data.TaskPath);
            }

            string message;
            if (!FinishProfileCreation(_data.TaskPath, _data.GetFileName(GetHashCode()), out message))
            {
                if (string.IsNullOrEmpty(message))
                {
                    return new MxnProfileResult(Resources.ErrMsg_McpCreate_FinishError);
                }
                return new MxnProfileResult(string.Format(Resources.MCP_ServiceMessage, message));
            }

            DateTime modificationDate = OpenColorProject.GetProjectDate(GetProjectLastUpdate());
            MxnProfileResult res = new MxnProfileResult(_data, this.GetHashCode(), modificationDate);

			// Only with the OpenAPI V2 service and imported CxF data: the project keyed by the CxF
			// ImageId is deleted for a non-preview task without CxF payload, or for a preview task
			// that carries one.
			if (_service.IsOpenAPIV2 && _data.cxfData.IsImported) {
				if ((!_data.forPreview && string.IsNullOrEmpty(_data.cxfData.Data)) || (_data.forPreview && !string.IsNullOrEmpty(_data.cxfData.Data))) {
					_service.DeleteProject(_data.cxfData.ImageId.ToString());
				}
			}

            if (!res.HasCxfData)
            {
                return res;
            }

            // Spots are handled in order, and the first failed service call returns an error
            // result, so later spots get no database file.
            foreach (var spotData in res.SpotData)
            {
                File.WriteAllText(Path.Combine(_data.TaskPath, spotData.Source.CxfFile), spotData.CxfData);

                //Serialize spotData
                var ser = new XmlSerializer(typeof(SpotColorDbCalculateData));
                var filePath = Path.Combine(_data.TaskPath, spotData.SpotColorXmlFile);

                using (var writer = new StringWriter())
                using (var xmlWriter = System.Xml.XmlWriter.Create(writer, new System.Xml.XmlWriterSettings { Indent = false, NewLineHandling = System.Xml.NewLineHandling.None }))
                {
                    ser.Serialize(xmlWriter, spotData);        // Create the string text representation of your object.
                    var xml = writer.ToString();

                    // The XML is written as one line without indentation, in big-endian UTF-16,
                    // under the spot's SpotColorXmlFile name next to its CxF file; the service
                    // then reads both from TaskPath.
                    File.WriteAllText(filePath, xml, Encoding.BigEndianUnicode);
                }

                if (!_service.CreateCxfSpotColorDb(_data.projectId, _data.TaskPath, spotData.SpotColorXmlFile, spotData.Source.CxfFile, spotData.SpotColorDb3File, out message))
                {
                    // Prefixing the service message with "CxF: " marks the error as coming from
                    // the spot colour step rather than from profile creation.
                    message = string.Format("CxF: {0}", message);
                    res = new MxnProfileResult(_data, this.GetHashCode(), modificationDate, message);
                    return res;
                }
            }

            //check if files are creted
            if (res.SpotData.Exists(s => !File.Exists(Path.Combine(_data.TaskPath, s.SpotColorDb3File))))
            {
                // Reached only when every service call reported success; a spot whose
                // SpotColorDb3File is still absent from TaskPath flags the whole result with
                // HasCxFError.
                res.HasCxFError = true;
                return res;
            }

            return new MxnProfileResult(_data, this.GetHashCode(), modificationDate);
        }

        Guid ICPMcpProfileTask.Id
        {
            get
            {
                return base.Id;
            }
        }

        string ICPMcpProfileTask.Name
        {
            get
            {
                return base.Name;
            }
        }

        Dictionary<Guid, string> ICPMcpProfileTask.Images
        {
            get
            {
                return base.Images;
            }
        }

        bool ICPMcpProfileTask.ForPreview
        {
            get { return base.ForPreview; }
        }

        bool ICPMcpProfileTask.GetProfileCreationStatus(ref string message, ref bool isFinshed, out string lastMessage)
        {
            // The interface exposes lastMessage as out while the base takes it by ref, so it is
            // set to null before being passed on.
            lastMessage = null;
            return base.GetProfileCreationStatus(ref message, ref isFinshed, ref lastMessage);
        }
    }
}
