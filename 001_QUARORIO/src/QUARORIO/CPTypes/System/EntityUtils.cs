/*
 * Builds the display text for names and dependency lists of entities such as paper types, printer
 * types, calibration containers, spot color details and standard details. The public dependency
 * methods share one pattern. They keep per-section text buffers, a flag and name lists, and hand
 * them by reference to SetCaliPart, which fills them through SetPrinterPart and SetMediaPart. The
 * method then concatenates the buffers. If any needed container or paper was missing along the
 * way, it returns the single missing-dependency resource text instead of the concatenation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Standard;
using QUARORIO.CPInterop;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Printer;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.CP.SpotColors;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    public class EntityUtils
    {
        /// <summary>
        /// Gets comma separated list of paper type names from a list of paper type ids.
        /// </summary>
        /// <param name="paperTypeIds"></param>
        /// <returns></returns>
        public static string GetPaperTypeNames(IPaperPool paperPool, IEnumerable<Guid> paperTypeIds)
        {
            // The result joins the pool names in the order the IDs are enumerated, using "; " as
            // the separator. For IDs [a, b] it yields "NameA; NameB", and for no IDs it yields an
            // empty string.
            StringBuilder sb = new StringBuilder();
            // Despite its name, the flag becomes true only after the first name is written, so the
            // separator goes before every name except the first.
            bool first = false;
            foreach (Guid id in paperTypeIds)
            {
                if (first)
                    sb.Append("; ");
                sb.Append(paperPool.GetPaperTypeName(id));
                first = true;
            }

            return sb.ToString();
        }


        public static string GetPrinterTypeNames(IPrinterTypePool printerTypePool, IEnumerable<Guid> printerTypeIds)
        {
            // Works the same way as GetPaperTypeNames, joining printer type names with "; ", and
            // returns an empty string for no IDs.
            StringBuilder sb = new StringBuilder();
            bool first = false;
            foreach (Guid id in printerTypeIds)
            {
                if (first)
                    sb.Append("; ");
                sb.Append(printerTypePool.GetPrinterTypeName(id));
                first = true;
            }

            return sb.ToString();
        }


        /// <summary>
        /// Each call scans the whole reference list for printer types and paper types, whatever the
        /// container is. The name lists and buffers persist across calls from one caller, so a
        /// printer or paper is listed only once even when many containers are processed.
        /// </summary>
        private static void SetCaliPart(List<IEntity> entities, ref string dependenciesTooltipPrinter, ref string dependenciesTooltipMedia, ref string dependenciesTooltipCali, ref bool isDependenciesAwailable, List<string> printerNames, List<string> paperNames, CaliContainer cali)
        {
            foreach (PrinterTypeSettings pr in entities.FindAll(e => e is PrinterTypeSettings))
            {
                SetPrinterPart(pr, ref dependenciesTooltipPrinter, printerNames);
            }
            foreach (PaperSettings.PaperTypeClass paper in entities.FindAll(e => e is PaperSettings.PaperTypeClass))
            {
                SetMediaPart(paper, ref dependenciesTooltipMedia, ref isDependenciesAwailable, paperNames);
            }

            // A null container means the ID was not found among the references or the entity found
            // is not a CaliContainer. That clears the flag, and the caller then returns the
            // missing-dependency text.
            if (cali != null)
            {

                string tooltipCali = string.Format(Resources.FileLoadServiceFile_DependenciesNameCaliSet, cali.Name) + Environment.NewLine;
                // Duplicate container lines are avoided by searching the text built so far rather
                // than a name list.
                if (!dependenciesTooltipCali.Contains(tooltipCali))
                {
                    dependenciesTooltipCali += tooltipCali;
                }
            }
            else
            {
                isDependenciesAwailable = false;
            }
        }

        /// <summary>
        /// The name list, not the text, decides duplicates, so two papers with the same name
        /// produce one media line.
        /// </summary>
        private static void SetMediaPart(PaperSettings.PaperTypeClass paper, ref string dependenciesTooltipMedia, ref bool isDependenciesAwailable, List<string> paperNames)
        {
            if (paper != null)
            {
                if (!paperNames.Contains(paper.Name))
                {
                    paperNames.Add(paper.Name);
                    dependenciesTooltipMedia += string.Format(Resources.FileLoadServiceFile_DependenciesNameMedia, paper.Name) + Environment.NewLine;
                }
            }
            else
            {
                isDependenciesAwailable = false;
            }
        }

        private static void SetPrinterPart(PrinterTypeSettings printerType, ref string dependenciesTooltipPrinter, List<string> printerNames)
        {
            if (!printerNames.Contains(printerType.Name))
            {
                printerNames.Add(printerType.Name);
                dependenciesTooltipPrinter += string.Format(Resources.FileLoadServiceFile_DependenciesNamePrinter, printerType.Name) + Environment.NewLine;
            }
        }

        /// <summary>
        /// returns string with spot detail dependencies
        /// </summary>
        /// <param name="notDownloadedDetail"></param>
        /// <param name="references"></param>
        /// <returns></returns>
        public static string GetSpotColorDetailDependenciesString(SpotColorDetail notDownloadedDetail, List<IEntity> references)
        {
            // Each buffer holds one section, and the sections are concatenated as containers, then
            // media, then printers, then the spot color line.
            string tooltipPrinter = string.Empty;
            string tooltipCali = string.Empty;
            string tooltipMedia = string.Empty;
            string tooltipSpot = string.Empty;
            string cache = string.Empty;
            bool isDependenciesAwailable = true;
            List<string> printerNames = new List<string>();
            List<string> paperNames = new List<string>();

            // Example: IDs A and B are both found, and the references hold printer P and paper M.
            // Pass A adds the P, M and A lines. Pass B skips P and M because their names are
            // already listed, and adds only B. With no IDs the loop never runs, the flag stays
            // true, and only the spot color line is returned.
            foreach (Guid caliId in notDownloadedDetail.CaliContainerIDs)
            {
                SetCaliPart(references, ref tooltipPrinter, ref tooltipMedia, ref tooltipCali, ref isDependenciesAwailable, printerNames, paperNames, references.Find(c => c.ID == caliId) as CaliContainer);
            }


            tooltipSpot = Resources.SpotColor + ": " + notDownloadedDetail.ParentSpotColor.Name;
            cache = tooltipCali + tooltipMedia + tooltipPrinter + tooltipSpot;


            // One unresolved container anywhere replaces the whole text with the
            // missing-dependency message.
            if (isDependenciesAwailable)
            {
                return cache;
            }
            return Resources.SelectUpdatesDialogController_DependencieMissing;
        }

        /// <summary>
        /// Returns string with standard detail dependencies
        /// </summary>
        /// <param name="notDownloadedDetail"></param>
        /// <param name="references"></param>
        /// <returns></returns>
        public static string GetStandardDetailDependenciesString(StandardDetail notDownloadedDetail, List<IEntity> references)
        {
            string tooltipPrinter = string.Empty;
            string tooltipCali = string.Empty;
            string tooltipMedia = string.Empty;
            string tooltipStandard = string.Empty;
            string cache = string.Empty;
            bool isDependenciesAwailable = true;
            List<string> printerNames = new List<string>();
            List<string> paperNames = new List<string>();

            // Uses the same container loop as the spot color variant, so the rules on duplicates
            // and missing containers are identical. Only the final line names the parent standard
            // instead.
            foreach (Guid caliId in notDownloadedDetail.CaliContainerIDs)
            {
                SetCaliPart(references, ref tooltipPrinter, ref tooltipMedia, ref tooltipCali, ref isDependenciesAwailable, printerNames, paperNames, references.Find(c => c.ID == caliId) as CaliContainer);
            }

            tooltipStandard = Resources.Standard + ": " + notDownloadedDetail.ParentStandard.Name;
            cache = tooltipCali + tooltipMedia + tooltipPrinter + tooltipStandard;


            if (isDependenciesAwailable)
            {
                return cache;
            }
            return Resources.SelectUpdatesDialogController_DependencieMissing;
        }

        /// <summary>
        /// Returns string with cali container dependencies
        /// </summary>
        /// <param name="notDownloadedContainer"></param>
        /// <param name="references"></param>
        /// <returns></returns>
        public static string GetCaliDependenciesString(CaliContainer notDownloadedContainer, List<IEntity> references)
        {
            string tooltipPrinter = string.Empty;
            string tooltipCali = string.Empty;
            string tooltipMedia = string.Empty;
            string cache = string.Empty;
            bool isDependenciesAwailable = true;
            List<string> printerNames = new List<string>();
            List<string> paperNames = new List<string>();

            // Makes a single pass with the given container. If it is null, the flag clears and the
            // missing-dependency text is returned.
            SetCaliPart(references, ref tooltipPrinter, ref tooltipMedia, ref tooltipCali, ref isDependenciesAwailable, printerNames, paperNames, notDownloadedContainer);

            // Only the printer section, followed by the media section, forms the result. The
            // container line collected in the buffer is not part of the returned text.
            cache = tooltipPrinter + tooltipMedia;

            if (isDependenciesAwailable)
            {
                return cache;
            }
            return Resources.SelectUpdatesDialogController_DependencieMissing;
        }

        /// <summary>
        /// Returns string with media dependencies
        /// </summary>
        /// <param name="paperType"></param>
        /// <param name="references"></param>
        /// <returns></returns>
        public static string GetMediaDependenciesString(PaperSettings.PaperTypeClass paperType, List<IEntity> references)
        {
            string tooltipMedia = string.Empty;
            List<string> paperSizeNames = new List<string>();
            // Adds one line per distinct size name in the paper type's size dictionary. A paper
            // type with no sizes yields an empty string.
            foreach (PaperSettings.PaperSizeSettings paperSize in paperType.Sizes.Values)
            {
                if (!paperSizeNames.Contains(paperSize.Name))
                {
                    paperSizeNames.Add(paperSize.Name);
                    tooltipMedia += string.Format(Resources.FileLoadServiceFile_DependenciesNameSize, paperSize.Name) + Environment.NewLine;
                }
            }
            return tooltipMedia;
        }

    }
}
