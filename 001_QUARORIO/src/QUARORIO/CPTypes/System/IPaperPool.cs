/*
 * Declares the read and write surface of the paper catalogue. Readers get paper types as GUI
 * elements or PaperTypeClass arrays, either activated or all, and optionally narrowed to one
 * printer type. Paper sizes come as PaperSizeSettings, by ID or filtered by paper type or by
 * printer type and paper type together. A Paper is fetched by its own ID or by printer type, paper
 * type and paper size together. Writers add, remove or update papers and size assignments, and
 * PaperPoolChanged is there for listeners.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CP.DatabaseTab;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Types;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The paper catalogue: paper types, paper sizes and paper instances (a type in a size), as a
    /// whole and per printer type, and its maintenance.
    /// </summary>
    public interface IPaperPool
    {
        GUIControlingElement[] GetAllActivatedPaperTypes();

        GUIControlingElement[] GetActivatedPaperTypesFilteredByPrinterType(Guid printerTypeID);

        PaperTypeClass GetPaperType(Guid id);

        PaperTypeClass GetPaperType(string name);

        PaperTypeClass[] GetActivatedPaperTypesArray();

        PaperTypeClass[] GetPaperTypesArray();

        PaperTypeClass[] GetActivatedPaperTypesArrayFilteredByPrinterType(Guid printerTypeID);

        PaperTypeClass[] GetAllPaperTypesArrayFilteredByPrinterType(Guid printerTypeID);

        PaperSizeSettings GetPaperSizeSettings(Guid paperSizeID);

        PaperSizeSettings[] GetAllPaperSizeSettings();

        PaperSizeSettings[] GetPaperSizesArrayFilteredByPaperType(Guid paperType);

        PaperSizeSettings GetDbPaperSizeById(Guid paperSizeId);

        PaperSizeSettings[] GetPaperSizesArrayFilteredByPrinterTypeAndPaperType(Guid printerTypeID, Guid paperTypeID);

        List<Guid> GetAllDeactivatedPaperIDs();

        List<Guid> GetAllActivatedPaperIDs();

        /// <summary>
        /// The papers array defaults to null, so callers may omit it; the result is only a bool.
        /// </summary>
        bool UpdatePaperPool(Guid[] papers = null);

        bool UpdatePrinterAssignmentsInPaperPool();

        Paper GetPaper(Guid paperID);

        Paper GetPaper(Guid printerTypeID, Guid paperTypeID, Guid paperSizeID);

        string GetPaperTypeName(Guid paperTypeID);

        List<string> GetPaperTypeNameAliases(Guid paperTypeID);

        string GetPaperSizeName(Guid paperSizeID);

        bool IsPaperSizeRoll(Guid paperSizeID);

        bool CheckPaperNameAndAliases(Guid paperTypeID, string name);

        bool AddPaper(string name, Guid id, Guid creator);

        bool RemovePaper(Guid id);

        bool UpdatePapers(ICollection<PaperTypeClass> papersToAdd);

        /// <summary>
        /// Takes the sizes to delete and the sizes to add for one paper, and reports through a
        /// string rather than a bool flag.
        /// </summary>
        string UpdatePaperSizesAssignment(Guid paperID, List<Guid> sizesForDelete, List<Guid> sizesToAdd);

        string UpdatePaperSizes(List<Guid> sizesForDelete, Dictionary<Guid, PaperSizeSettings> sizesToAdd);

        Dictionary<Guid, PaperSizeSettings> GetDefaultSizes(bool isRoll);

        event EventHandler<EntityChangedEventArgs> PaperPoolChanged;

        bool IsCustom(Guid id);

        bool IsQUARORIOMedia(Guid id);
    }
}
