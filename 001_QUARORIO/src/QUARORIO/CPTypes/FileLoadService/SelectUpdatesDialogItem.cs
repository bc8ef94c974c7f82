using System;
using System.Collections.Generic;

namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// One update or import entry: the entity it carries, where it came from, the files it brings
    /// and its state.
    /// </summary>
    public class SelectUpdatesDialogItem
    {
        /// <summary>
        /// The folder under the app data folder that holds each entry's downloaded data, in a
        /// subfolder named by the entry's ID.
        /// </summary>
        public static readonly string UpdateDataFolder = "Updates";

        public SelectUpdatesDialogItem()
        {
            EntityName = string.Empty;
            Version = string.Empty;
            ErrorMessage = string.Empty;
            Account = string.Empty;
            DependenciesTooltip = string.Empty;
            ReferencedEntities = new List<Guid>();
            ReferencedFiles = new List<string>();
        }

        public Guid Id { get; set; }

        public Guid EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public string EntityName { get; set; }

        public string Version { get; set; }

        public string Account { get; set; }

        public DateTime Date { get; set; }

        public UpdateDataType Source { get; set; }

        public EntityUpdateType UpdateType { get; set; }

        public InstallationState InstallationState { get; set; }

        public string ErrorMessage { get; set; }

        public string DependenciesTooltip { get; set; }

        /// <summary>
        /// The entities the entry's entity needs (calibration sets, paper types).
        /// </summary>
        public List<Guid> ReferencedEntities { get; set; }

        /// <summary>
        /// The files the entry brings; the first is the exported entity.
        /// </summary>
        public List<string> ReferencedFiles { get; private set; }

        /// <summary>
        /// The folder an exported entity was unpacked into, reused by later reads of the entry.
        /// </summary>
        public string ExtractedFilesFolder { get; set; }

        public Guid CoZoneTicketId { get; set; }

        public bool IsInstalledAsReference { get; set; }

        /// <summary>
        /// What the source adds to the entry (an OpenColor project for OpenColor entries).
        /// </summary>
        public object Context { get; set; }
    }
}
