/*
 * Declares the lookups and factories built on printer models. Callers can start a printer search,
 * either overall or for one type, read its results through GetPrinterSearchList, and subscribe to
 * PrinterSearchListChanged. Factories build a printer's media, workflow, job and caliset-binding
 * parts from a type name or ID, and the filter queries return SortedLists keyed and ordered by
 * string. Licence state shows in HasAvailablePrinterLicenses, in the checkLicenses flag of
 * CreatePrinterFromType, and in the white and layer ink queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.Types;
using QUARORIO.Printers.PrinterUtilities;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The printer types the server knows: the printer models, their licences and settings, and
    /// the printers and model parts built from them.
    /// </summary>
    public interface IPrinterTypePool
    {
        bool StartPrinterSearch();

        bool StartPrinterSearch(Guid iPrinterTypeID);

        /// <summary>
        /// Hands the result back as a non-generic ArrayList through an out parameter, so the
        /// signature fixes no element type and callers must cast the elements.
        /// </summary>
        bool GetPrinterSearchList(out ArrayList oPrinterList);

        void Refresh();

        bool HasAvailablePrinterLicenses { get; }

        PrinterMediaConfig CreatePrinterMediaConfigFromType(Guid typeID);

        PrinterWorkflowSettings CreatePrinterWorkflowSettingsFromType(string typeName);

        PrinterWorkflowSettings CreatePrinterWorkflowSettingsFromType(Guid typeID);

        PrinterJobSettings CreatePrinterJobSettingsFromType(string typeName);

        PrinterJobSettings CreatePrinterJobSettingsFromType(Guid typeID);

        PrinterCalisetBinding CreatePrinterCalisetBindingFromType(Guid typeID);

        PrinterCalisetBinding CreatePrinterCalisetBindingFromType(string typeName);

        /// <summary>
        /// Unlike the other factories, this one needs the printer ID and the printer pool passed
        /// in, as well as a checkLicenses flag.
        /// </summary>
        PrinterBase CreatePrinterFromType(string typeName, bool checkLicenses, Guid printerId, IPrinterPool printerPool);

        PrinterBase.PrinterModelCapabilities GetPrinterModelCapabilities(Guid printerTypeID);

        SortedList<string, Guid> GetActivatedFilteredPrinterTypeIds(PrinterTypeFilter printerTypeFilter);

        SortedList<string, Type> GetFilteredPrinterTypes(PrinterTypeFilter printerTypeFilter);

        /// <summary>
        /// The models the filter selects, by name; out-of-support models are left out when asked.
        /// </summary>
        SortedList<string, Guid> GetFilteredPrinterTypeIds(PrinterTypeFilter printerTypeFilter, bool includePrintingAgentModelsWithoutPossibleDeviceSetting);

        SortedList<string, Guid> GetDeactivatedFilteredPrinterTypeIds(PrinterTypeFilter printerTypeFilter);

        Type GetPrinterTypeIfLicenseAvailable(string typeName);

        Type GetPrinterClassType(Guid printerTypeID);

        string GetPrinterTypeName(Guid printerTypeID);

        PrinterTypeSettings GetTypeSettingsForPrinter(Guid printerTypeID);

        List<PrinterTypeSettings> GetTypeSettings();

        bool UpdateTypeSettingsForPrinter(List<Guid> printerTypeSettingsForUpdate);

        GUIControlingElement[] GetPrinterTypesFilteredByPaper(Guid paperType);

        void FreePrinterTypes();

        PrinterTypeSettings GetNewPrinterTypeSettings(Guid printerType);

        /// <summary>
        /// Answers for the licences as a whole; the per-type question for the white part is
        /// IsWhiteProductPartSupportedForPrinterType, and the layer pair below splits the same way.
        /// </summary>
        bool SomeWhiteInkPrinterLicenseWithWhiteChainLicenseAvailable();

        bool IsWhiteProductPartSupportedForPrinterType(Guid printerTypeID);

        bool SomeLayerInkPrinterLicenseWithLayerChainLicenseAvailable();

        bool IsLayerProductPartSupportedForPrinterType(Guid printerTypeID);

        void ForcedInitDynamicPaperPrintModes(string printerTypeName);

        /// <summary>
        /// Takes the whole ICPSystem as its argument rather than a single pool.
        /// </summary>
        List<string> GetNativePapers(ICPSystem cpSystem);

        event PrinterSearchListChangedEventHandler PrinterSearchListChanged;
    }
}
