using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.PaperSettings;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// All paper types, each with no sizes: the sizes of a type are its paper instances.
        /// </summary>
        ICollection<PaperTypeClass> GetPaperTypes();

        /// <summary>
        /// All paper sizes in their stored units; sorted by name when asked.
        /// </summary>
        ICollection<PaperSizeSettings> GetPaperSizes(bool sortByName);

        /// <summary>
        /// The sizes the paper type has instances in.
        /// </summary>
        ICollection<PaperSizeSettings> GetPaperSizesForType(Guid paperType, bool sortByName);

        PaperSizeSettings GetPaperSizeById(Guid id);

        ICollection<Paper> GetPapers();

        /// <summary>
        /// The paper instances of the paper types assigned to the printer type.
        /// </summary>
        ICollection<Paper> GetPapersForOutputType(Guid printerType);

        Paper GetPaper(Guid typeId, Guid sizeId);

        /// <summary>
        /// Adds or replaces types by ID; a name that another type already has is refused.
        /// </summary>
        bool UpdatePaperTypes(ICollection<PaperTypeClass> paperTypes, out string error);

        /// <summary>
        /// Removes types by ID with their paper instances; an unknown ID is refused.
        /// </summary>
        bool RemovePaperTypes(ICollection<PaperTypeClass> paperTypes, out string error);

        /// <summary>
        /// Adds the instances whose type and size pair is new; an empty ID gets a new one.
        /// </summary>
        bool UpdatePapers(ICollection<Paper> papers, out string error);

        /// <summary>
        /// Removes the instances of each type and size pair.
        /// </summary>
        bool RemovePapers(ICollection<Paper> papers, out string error);

        /// <summary>
        /// Adds or replaces sizes by ID.
        /// </summary>
        bool UpdatePaperSizes(ICollection<PaperSizeSettings> sizes, out string error);

        /// <summary>
        /// Removes sizes by ID with their paper instances.
        /// </summary>
        bool RemovePaperSizes(ICollection<PaperSizeSettings> sizes, out string error);
    }
}
