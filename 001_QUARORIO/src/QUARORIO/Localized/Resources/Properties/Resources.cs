/*
 * Exposes each localised text as a static property that looks up its key through one shared
 * ResourceManager. That manager is created on the first read of any property and is built on this
 * assembly's embedded resources under the base name given in its getter. Every property passes the
 * static Culture to GetString, so one assignment to Culture changes the language of all later
 * reads, while null leaves the choice to the calling thread's UI culture. Nothing is cached per
 * string: each access is a fresh lookup, and a key that no culture level holds gives null rather
 * than an exception.
 */
namespace QUARORIO.Localized.Resources.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Localised strings of the program, read from Resources.resx.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Backing store for the manager: null until the first read of ResourceManager, then kept
        /// for the life of the process and shared by every property.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// Every string property below goes through this getter, so the first property read
        /// anywhere creates the manager. Callers may also use the manager directly for keys that
        /// have no property here.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                // The base name must equal the embedded resource's name without its culture tag
                // and .resources suffix. If it does not, construction still succeeds, but the
                // first GetString throws MissingManifestResourceException. Satellite assemblies
                // for other cultures are looked for relative to the assembly of this type.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("QUARORIO.Localized.Resources.Properties.Resources", typeof(Resources).Assembly);
                // Later calls return this same instance, so a setting made on it, such as
                // IgnoreCase, applies to every property at once.
                return resourceMan;
            }
        }

        /// <summary>
        /// Shared by all properties and all threads. When it is null, GetString uses the
        /// CurrentUICulture of the calling thread; a value set here overrides that for every
        /// caller. Example: with Culture set to fr-CA and only fr and neutral resources present, a
        /// lookup tries fr-CA, then fr, then the neutral resources, and returns the first entry it
        /// finds. Strings already read keep the language they were read in.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property below names its key twice, once in its own name and once in the string
        /// passed to GetString, and only the string counts for the lookup. That string is matched
        /// exactly against the resx entry, since IgnoreCase is left false. Renaming a property is
        /// harmless, but changing the string without changing the resx makes the property return
        /// null.
        /// </summary>
        public static string ApplicationEventSource_DownloadCenterFileLoadService => ResourceManager.GetString("ApplicationEventSource_DownloadCenterFileLoadService", Culture);
        public static string ApplicationEvent_ConnectionToOpenColorFailed => ResourceManager.GetString("ApplicationEvent_ConnectionToOpenColorFailed", Culture);
        /// <summary>
        /// The property returns the raw resource text and does no formatting; if the text holds
        /// placeholders, filling them is up to the code that reads it.
        /// </summary>
        public static string ApplicationEvent_FileLoadServiceUpdatesSummary => ResourceManager.GetString("ApplicationEvent_FileLoadServiceUpdatesSummary", Culture);
        public static string CaliContainerPool_GetPrinterCaliContainerError => ResourceManager.GetString("CaliContainerPool_GetPrinterCaliContainerError", Culture);
        public static string CaliContainerPool_WriteAccessTimeOutError => ResourceManager.GetString("CaliContainerPool_WriteAccessTimeOutError", Culture);
        public static string CalibrationRules_QUARORIOCalibrationRules => ResourceManager.GetString("CalibrationRules_QUARORIOCalibrationRules", Culture);
        /// <summary>
        /// Many ConsistencyCheck keys come in pairs, a long form and one ending in _Short. Each is
        /// a separate entry looked up on its own, so editing or translating one leaves its partner
        /// unchanged. A culture that supplies only one of the pair falls back to the neutral text
        /// for the other.
        /// </summary>
        public static string ConsistencyCheck_CaliContainerGamutFileMissing => ResourceManager.GetString("ConsistencyCheck_CaliContainerGamutFileMissing", Culture);
        public static string ConsistencyCheck_CaliContainerGamutFileMissing_Short => ResourceManager.GetString("ConsistencyCheck_CaliContainerGamutFileMissing_Short", Culture);
        public static string ConsistencyCheck_CaliContainerHasNoDetails => ResourceManager.GetString("ConsistencyCheck_CaliContainerHasNoDetails", Culture);
        public static string ConsistencyCheck_CaliContainerHasNoDetails_Short => ResourceManager.GetString("ConsistencyCheck_CaliContainerHasNoDetails_Short", Culture);
        public static string ConsistencyCheck_CaliContainerNoBinding => ResourceManager.GetString("ConsistencyCheck_CaliContainerNoBinding", Culture);
        public static string ConsistencyCheck_CaliContainerNoGamutFileDefined => ResourceManager.GetString("ConsistencyCheck_CaliContainerNoGamutFileDefined", Culture);
        public static string ConsistencyCheck_CaliContainerNoGamutFileDefined_Short => ResourceManager.GetString("ConsistencyCheck_CaliContainerNoGamutFileDefined_Short", Culture);
        public static string ConsistencyCheck_CaliContainerNoInitCalibration => ResourceManager.GetString("ConsistencyCheck_CaliContainerNoInitCalibration", Culture);
        public static string ConsistencyCheck_CaliContainerPrinterICCMissing => ResourceManager.GetString("ConsistencyCheck_CaliContainerPrinterICCMissing", Culture);
        public static string ConsistencyCheck_CaliSetNotFound => ResourceManager.GetString("ConsistencyCheck_CaliSetNotFound", Culture);
        public static string ConsistencyCheck_GamutFileNotValid => ResourceManager.GetString("ConsistencyCheck_GamutFileNotValid", Culture);
        /// <summary>
        /// This key and the next end in Short without an underscore and have no long partner among
        /// these properties; the lookup takes the key exactly as written here.
        /// </summary>
        public static string ConsistencyCheck_GetGamutFromMXErrorShort => ResourceManager.GetString("ConsistencyCheck_GetGamutFromMXErrorShort", Culture);
        public static string ConsistencyCheck_InternalGamutNotFoundShort => ResourceManager.GetString("ConsistencyCheck_InternalGamutNotFoundShort", Culture);
        public static string ConsistencyCheck_MXNStandardContoneProfileChecksumError => ResourceManager.GetString("ConsistencyCheck_MXNStandardContoneProfileChecksumError", Culture);
        public static string ConsistencyCheck_MXNStandardContoneProfileChecksumError_Short => ResourceManager.GetString("ConsistencyCheck_MXNStandardContoneProfileChecksumError_Short", Culture);
        public static string ConsistencyCheck_MXNStandardContoneProfileNotFound => ResourceManager.GetString("ConsistencyCheck_MXNStandardContoneProfileNotFound", Culture);
        public static string ConsistencyCheck_MXNStandardContoneProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_MXNStandardContoneProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_MXNStandardDotProofProfileChecksumError => ResourceManager.GetString("ConsistencyCheck_MXNStandardDotProofProfileChecksumError", Culture);
        public static string ConsistencyCheck_MXNStandardDotProofProfileChecksumError_Short => ResourceManager.GetString("ConsistencyCheck_MXNStandardDotProofProfileChecksumError_Short", Culture);
        public static string ConsistencyCheck_MXNStandardDotProofProfileProfileNotFound => ResourceManager.GetString("ConsistencyCheck_MXNStandardDotProofProfileProfileNotFound", Culture);
        public static string ConsistencyCheck_MXNStandardDotProofProfileProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_MXNStandardDotProofProfileProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_MXNStandardICCCharProfileNotFound => ResourceManager.GetString("ConsistencyCheck_MXNStandardICCCharProfileNotFound", Culture);
        public static string ConsistencyCheck_MXNStandardICCCharProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_MXNStandardICCCharProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_PaperNotFound => ResourceManager.GetString("ConsistencyCheck_PaperNotFound", Culture);
        public static string ConsistencyCheck_PrinterNotFound => ResourceManager.GetString("ConsistencyCheck_PrinterNotFound", Culture);
        /// <summary>
        /// Only the _Short form of this check has a property; a long text for it would need its own
        /// resx entry and property.
        /// </summary>
        public static string ConsistencyCheck_SpotFileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_SpotFileNotFound_Short", Culture);
        public static string ConsistencyCheck_StandardContoneProfileChecksumError => ResourceManager.GetString("ConsistencyCheck_StandardContoneProfileChecksumError", Culture);
        public static string ConsistencyCheck_StandardContoneProfileChecksumError_Short => ResourceManager.GetString("ConsistencyCheck_StandardContoneProfileChecksumError_Short", Culture);
        /// <summary>
        /// For the Standard profiles, ChecksumError and ChecksumNotEmpty are distinct keys for both
        /// Contone and DotProof. Each of the four has a long and a _Short entry, which makes eight
        /// independent lookups.
        /// </summary>
        public static string ConsistencyCheck_StandardContoneProfileChecksumNotEmpty => ResourceManager.GetString("ConsistencyCheck_StandardContoneProfileChecksumNotEmpty", Culture);
        public static string ConsistencyCheck_StandardContoneProfileChecksumNotEmpty_Short => ResourceManager.GetString("ConsistencyCheck_StandardContoneProfileChecksumNotEmpty_Short", Culture);
        public static string ConsistencyCheck_StandardContoneProfileNotFound => ResourceManager.GetString("ConsistencyCheck_StandardContoneProfileNotFound", Culture);
        public static string ConsistencyCheck_StandardContoneProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_StandardContoneProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_StandardDotProofProfileChecksumError => ResourceManager.GetString("ConsistencyCheck_StandardDotProofProfileChecksumError", Culture);
        public static string ConsistencyCheck_StandardDotProofProfileChecksumError_Short => ResourceManager.GetString("ConsistencyCheck_StandardDotProofProfileChecksumError_Short", Culture);
        public static string ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty => ResourceManager.GetString("ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty", Culture);
        public static string ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty_Short => ResourceManager.GetString("ConsistencyCheck_StandardDotProofProfileChecksumNotEmpty_Short", Culture);
        public static string ConsistencyCheck_StandardDotProofProfileProfileNotFound => ResourceManager.GetString("ConsistencyCheck_StandardDotProofProfileProfileNotFound", Culture);
        public static string ConsistencyCheck_StandardDotProofProfileProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_StandardDotProofProfileProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_StandardICCCharProfileNotFound => ResourceManager.GetString("ConsistencyCheck_StandardICCCharProfileNotFound", Culture);
        public static string ConsistencyCheck_StandardICCCharProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_StandardICCCharProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_StandardICCInputProfileNotFound => ResourceManager.GetString("ConsistencyCheck_StandardICCInputProfileNotFound", Culture);
        public static string ConsistencyCheck_StandardICCInputProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_StandardICCInputProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_StandardICCOutputProfileNotFound => ResourceManager.GetString("ConsistencyCheck_StandardICCOutputProfileNotFound", Culture);
        public static string ConsistencyCheck_StandardICCOutputProfileNotFound_Short => ResourceManager.GetString("ConsistencyCheck_StandardICCOutputProfileNotFound_Short", Culture);
        public static string ConsistencyCheck_StandardProofControlNotFound => ResourceManager.GetString("ConsistencyCheck_StandardProofControlNotFound", Culture);
        public static string ContainerServerControllerBase_ServerValidationError => ResourceManager.GetString("ContainerServerControllerBase_ServerValidationError", Culture);
        public static string ContainerServerUploadCase_ConnectionFailed => ResourceManager.GetString("ContainerServerUploadCase_ConnectionFailed", Culture);
        public static string ContainerServerUploadCase_PasswordWrong => ResourceManager.GetString("ContainerServerUploadCase_PasswordWrong", Culture);
        public static string ContainerServerUploadCase_ServerError => ResourceManager.GetString("ContainerServerUploadCase_ServerError", Culture);
        public static string ContainerServerUploadCase_Unauthorized => ResourceManager.GetString("ContainerServerUploadCase_Unauthorized", Culture);
        public static string ContainerServerUploadCase_UriEmpty => ResourceManager.GetString("ContainerServerUploadCase_UriEmpty", Culture);
        public static string ContainerServerUploadCase_UriWrong => ResourceManager.GetString("ContainerServerUploadCase_UriWrong", Culture);
        public static string ContainerServerUploadCase_UsernameWrong => ResourceManager.GetString("ContainerServerUploadCase_UsernameWrong", Culture);
        /// <summary>
        /// The three phase texts are independent entries. A culture that lacks one of them falls
        /// back for that key alone, so a display built from all three can show mixed languages when
        /// the resx files differ.
        /// </summary>
        public static string CpResponsePhases_PRINT => ResourceManager.GetString("CpResponsePhases_PRINT", Culture);
        public static string CpResponsePhases_RIP => ResourceManager.GetString("CpResponsePhases_RIP", Culture);
        public static string CpResponsePhases_WAITING => ResourceManager.GetString("CpResponsePhases_WAITING", Culture);
        /// <summary>
        /// Short unprefixed keys such as this one share a single flat key space with the prefixed
        /// ones. A new key must differ from every existing key to reach its own entry.
        /// </summary>
        public static string Custom => ResourceManager.GetString("Custom", Culture);
        public static string CzUploadContainerController_ContentSameAsOnServer => ResourceManager.GetString("CzUploadContainerController_ContentSameAsOnServer", Culture);
        public static string CzUploadContainerController_SyncWithServersNeeded => ResourceManager.GetString("CzUploadContainerController_SyncWithServersNeeded", Culture);
        /// <summary>
        /// The key is looked up letter for letter as spelled in this string, so the resx entry must
        /// carry exactly the same spelling.
        /// </summary>
        public static string DTOCoZoneContainerTicket_FileDonwloadFailedErrorMessage => ResourceManager.GetString("DTOCoZoneContainerTicket_FileDonwloadFailedErrorMessage", Culture);
        public static string Db_PaperSizeNotFound => ResourceManager.GetString("Db_PaperSizeNotFound", Culture);
        public static string Db_PaperTypeNameInUse => ResourceManager.GetString("Db_PaperTypeNameInUse", Culture);
        public static string Db_PaperTypeNotFound => ResourceManager.GetString("Db_PaperTypeNotFound", Culture);
        public static string DefaultSpotDBGradation => ResourceManager.GetString("DefaultSpotDBGradation", Culture);
        public static string Dialogs_Standard_ProofControlStandardDuplicatedConfigurations => ResourceManager.GetString("Dialogs_Standard_ProofControlStandardDuplicatedConfigurations", Culture);
        public static string Dialogs_Standard_SelectedXmlFileIsNotProofControlStandardXml_ErrorMessage => ResourceManager.GetString("Dialogs_Standard_SelectedXmlFileIsNotProofControlStandardXml_ErrorMessage", Culture);
        public static string ErrMsg_McpCreate_AllColorsNotSupported => ResourceManager.GetString("ErrMsg_McpCreate_AllColorsNotSupported", Culture);
        public static string ErrMsg_McpCreate_ColorIsMissing => ResourceManager.GetString("ErrMsg_McpCreate_ColorIsMissing", Culture);
        public static string ErrMsg_McpCreate_FinishError => ResourceManager.GetString("ErrMsg_McpCreate_FinishError", Culture);
        public static string ErrMsg_McpCreate_NoServiceConnection => ResourceManager.GetString("ErrMsg_McpCreate_NoServiceConnection", Culture);
        public static string ErrMsg_McpCreate_ProcessingError => ResourceManager.GetString("ErrMsg_McpCreate_ProcessingError", Culture);
        public static string ErrMsg_McpCreate_StartError => ResourceManager.GetString("ErrMsg_McpCreate_StartError", Culture);
        public static string ErrMsg_McpCreate_WrongParams => ResourceManager.GetString("ErrMsg_McpCreate_WrongParams", Culture);
        public static string ErrMsg_TechnicalErrorWithRelatedTechnicalLog => ResourceManager.GetString("ErrMsg_TechnicalErrorWithRelatedTechnicalLog", Culture);
        public static string ErrorMsg_PrinterLic => ResourceManager.GetString("ErrorMsg_PrinterLic", Culture);
        public static string ErrorMsg_SpotColorTypeNotSupported => ResourceManager.GetString("ErrorMsg_SpotColorTypeNotSupported", Culture);
        public static string ExportImport_IdenticalItem => ResourceManager.GetString("ExportImport_IdenticalItem", Culture);
        public static string ExportImport_InvalidPackage => ResourceManager.GetString("ExportImport_InvalidPackage", Culture);
        public static string ExportImport_NoRemoteSiteLocation => ResourceManager.GetString("ExportImport_NoRemoteSiteLocation", Culture);
        public static string ExportImport_NotSaved => ResourceManager.GetString("ExportImport_NotSaved", Culture);
        /// <summary>
        /// Keys whose wording after the prefix is the same, such as DownloadFailed under
        /// FileLoadServiceCoZone and under FileLoadServiceFile, are separate entries and can be
        /// translated differently.
        /// </summary>
        public static string FileLoadServiceCoZone_DownloadFailed => ResourceManager.GetString("FileLoadServiceCoZone_DownloadFailed", Culture);
        public static string FileLoadServiceCoZone_DownloadMissingReference => ResourceManager.GetString("FileLoadServiceCoZone_DownloadMissingReference", Culture);
        public static string FileLoadServiceCoZone_DownloadNoUpdates => ResourceManager.GetString("FileLoadServiceCoZone_DownloadNoUpdates", Culture);
        public static string FileLoadServiceCoZone_ValidationFailed => ResourceManager.GetString("FileLoadServiceCoZone_ValidationFailed", Culture);
        public static string FileLoadServiceFileBase_ConflictingName => ResourceManager.GetString("FileLoadServiceFileBase_ConflictingName", Culture);
        public static string FileLoadServiceFile_CopyFileError => ResourceManager.GetString("FileLoadServiceFile_CopyFileError", Culture);
        public static string FileLoadServiceFile_DependenciesNameCaliSet => ResourceManager.GetString("FileLoadServiceFile_DependenciesNameCaliSet", Culture);
        public static string FileLoadServiceFile_DependenciesNameMedia => ResourceManager.GetString("FileLoadServiceFile_DependenciesNameMedia", Culture);
        public static string FileLoadServiceFile_DependenciesNamePrinter => ResourceManager.GetString("FileLoadServiceFile_DependenciesNamePrinter", Culture);
        public static string FileLoadServiceFile_DependenciesNameSize => ResourceManager.GetString("FileLoadServiceFile_DependenciesNameSize", Culture);
        public static string FileLoadServiceFile_DownloadFailed => ResourceManager.GetString("FileLoadServiceFile_DownloadFailed", Culture);
        public static string FileLoadServiceOpenColor_Error => ResourceManager.GetString("FileLoadServiceOpenColor_Error", Culture);
        public static string FileLoadService_FileEntityReferenceMissing => ResourceManager.GetString("FileLoadService_FileEntityReferenceMissing", Culture);
        /// <summary>
        /// Each read repeats the lookup. Code that needs the same text many times in a loop can
        /// read it once, because the value changes only when Culture, or the thread's UI culture
        /// while Culture is null, changes.
        /// </summary>
        public static string GenericError_UnexpectedException => ResourceManager.GetString("GenericError_UnexpectedException", Culture);
        public static string InfoTablePool_NoInfoRow => ResourceManager.GetString("InfoTablePool_NoInfoRow", Culture);
        public static string InfoTablePool_WriteFailed => ResourceManager.GetString("InfoTablePool_WriteFailed", Culture);
        /// <summary>
        /// Layers and rotations each have a second key for the unknown case. The properties return
        /// both texts as they are, and choosing between them is left to the caller.
        /// </summary>
        public static string JobMsg_NumberofCopies => ResourceManager.GetString("JobMsg_NumberofCopies", Culture);
        public static string JobMsg_NumberofLayers => ResourceManager.GetString("JobMsg_NumberofLayers", Culture);
        public static string JobMsg_NumberofLayersUnknown => ResourceManager.GetString("JobMsg_NumberofLayersUnknown", Culture);
        public static string JobMsg_NumberofRotations => ResourceManager.GetString("JobMsg_NumberofRotations", Culture);
        public static string JobMsg_NumberofRotationsUnknown => ResourceManager.GetString("JobMsg_NumberofRotationsUnknown", Culture);
        /// <summary>
        /// The text comes back unfilled. String.Format on it throws FormatException if it holds a
        /// placeholder index beyond the arguments supplied.
        /// </summary>
        public static string LineSplitSentenceFormat => ResourceManager.GetString("LineSplitSentenceFormat", Culture);
        public static string MCP_OpenColorProfileMissingInks => ResourceManager.GetString("MCP_OpenColorProfileMissingInks", Culture);
        public static string MCP_ServiceMessage => ResourceManager.GetString("MCP_ServiceMessage", Culture);
        public static string MCP_ServiceMessage_ProfileCalculationCancelled => ResourceManager.GetString("MCP_ServiceMessage_ProfileCalculationCancelled", Culture);
        public static string Main_Printer_DeleteInProgress => ResourceManager.GetString("Main_Printer_DeleteInProgress", Culture);
        public static string Multiple => ResourceManager.GetString("Multiple", Culture);
        public static string Pools_NoObjectToInsert => ResourceManager.GetString("Pools_NoObjectToInsert", Culture);
        public static string Pools_NoObjectToRemove => ResourceManager.GetString("Pools_NoObjectToRemove", Culture);
        public static string PrinterCalibrationPool_PrinterCaliNotFound => ResourceManager.GetString("PrinterCalibrationPool_PrinterCaliNotFound", Culture);
        public static string PrinterCalibrationPool_WriteFailed => ResourceManager.GetString("PrinterCalibrationPool_WriteFailed", Culture);
        public static string PrinterPool_NoLicenseToAddPrinter => ResourceManager.GetString("PrinterPool_NoLicenseToAddPrinter", Culture);
        public static string QuarorioResultType_CorruptedJob => ResourceManager.GetString("QuarorioResultType_CorruptedJob", Culture);
        public static string QuarorioResultType_RuntimeError => ResourceManager.GetString("QuarorioResultType_RuntimeError", Culture);
        public static string RemoteProofing_EnterValidEmailAddressMessageNotifications => ResourceManager.GetString("RemoteProofing_EnterValidEmailAddressMessageNotifications", Culture);
        public static string RemoteSitePoolRemoveFromDbFailed => ResourceManager.GetString("RemoteSitePoolRemoveFromDbFailed", Culture);
        public static string RemoteSitePoolWriteToDbFailed => ResourceManager.GetString("RemoteSitePoolWriteToDbFailed", Culture);
        public static string SelectUpdatesDialogController_DependencieMissing => ResourceManager.GetString("SelectUpdatesDialogController_DependencieMissing", Culture);
        public static string SelectUpdatesDialogController_FailedToExtract => ResourceManager.GetString("SelectUpdatesDialogController_FailedToExtract", Culture);
        /// <summary>
        /// These property names match type names used elsewhere in the program, such as
        /// QUARORIO.CP.SpotColors.SpotColor and QUARORIO.CP.Standard.Standard. Inside this class,
        /// the bare names bind to these string properties, so such types must be written with their
        /// namespace here.
        /// </summary>
        public static string SpotColor => ResourceManager.GetString("SpotColor", Culture);
        public static string Standard => ResourceManager.GetString("Standard", Culture);
        public static string SystemDiverse_EnterValidEmailAddressMessageBoxFrom => ResourceManager.GetString("SystemDiverse_EnterValidEmailAddressMessageBoxFrom", Culture);
        public static string SystemGeneral_CentralizedColorManagementSettings_InvalidOpenColorServerAddressError => ResourceManager.GetString("SystemGeneral_CentralizedColorManagementSettings_InvalidOpenColorServerAddressError", Culture);
        public static string Validation_ImageHasNoFile => ResourceManager.GetString("Validation_ImageHasNoFile", Culture);
        /// <summary>
        /// A new text needs both its resx entry and a property of the same pattern. A property
        /// whose key is absent from every culture level returns null, not the key, so callers
        /// receive a null string rather than an error.
        /// </summary>
        public static string Validation_JobHasNoImages => ResourceManager.GetString("Validation_JobHasNoImages", Culture);
    }
}
