using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.Printer;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// All printer types as &lt;OutputTypes&gt;&lt;OutputType&gt;...&lt;/OutputTypes&gt;.
        /// </summary>
        bool GetOutputTypes(out string xml);

        /// <summary>
        /// Writes the settings into the rows of their printer types; an unknown ID is refused.
        /// </summary>
        bool UpdateOutputTypes(List<PrinterTypeSettings> settings, out string error);

        /// <summary>
        /// The printer types no longer supported, by ID with their names.
        /// </summary>
        bool GetOutOfSupportList(out Dictionary<Guid, string> printers);

        /// <summary>
        /// The printer types the paper type is assigned to, with their settings for it.
        /// </summary>
        bool GetPrintersForPaper(Guid paperType, out ICollection<IPrintersForPaperEntry> printers);
    }
}
