/*
 * Declares the calls on one server connection, most of which report failure through an out error
 * message. CreateOutputCondition returns a Guid, and the progress, cancel and publish calls take
 * that Guid to act on the same output condition.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CP.Dialogs;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.McpProxy.Definitions;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// A connection to one OpenColor server: its projects, output conditions, charts, reports and
    /// profile tasks.
    /// </summary>
    public interface IOpenColorConnection
    {
        string SourcePath { get; }

        IOpenColorTaskFactory Tasks { get; }

        IQuarorioResult Test();

        Guid CreateOutputCondition(OutputConditionCreationData data, out string errorMessage);

        /// <summary>
        /// Progress and message come back as out parameters alongside the bool result.
        /// </summary>
        bool GetOutputConditionProgress(Guid id, out int progress, out string message);

        bool CancelCreatingOutputCondition(Guid id, out string errorMessage);

        bool PublishOutputCondition(Guid id, out string errorMessage);

        OpenColorProjectCollection GetProjects(string keywords, out string errorMessage);

        OpenColorOutputConditionCollection GetOutputConditions(out string errorMessage);

        /// <summary>
        /// Takes the printer type ID as a string, not as a Guid.
        /// </summary>
        OpenColorChart DownloadChart(string printerTypeId, OutputConditionMeasurement measurement, out string errorMessage);

        string DownloadOutputConditionFile(OpenColorOutputCondition oc, out string errorMessage);

        OpenColorProject GetProject(Guid id, out string errorMessage);

        List<McpColorModel> GetColorModelsFromProjectID(Guid openColorProjectId);

        /// <summary>
        /// Takes the report as an XML string already built, for one project and file; the job
        /// service's method of the same name takes a job instead.
        /// </summary>
        string SendReportToOpenColorService(Guid projectID, Guid fileId, string xml);
    }
}
