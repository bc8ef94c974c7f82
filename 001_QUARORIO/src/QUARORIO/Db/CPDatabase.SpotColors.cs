/*
 * Stores each spot colour as the XML from GetXML(Guid.Empty), keyed by its ID, and rebuilds
 * SpotColor objects from that text on every read, so callers never share stored state. Detail
 * changes read a colour back, change it and write its XML again, all under _lock and followed by
 * Save. GetSpotColorsForOutputType filters these colours through the calibration containers
 * reached via IDbCaliContainers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;

namespace QUARORIO.Db
{
    /// <summary>
    /// The spot-colour table: each spot colour's XML by its ID. Each read gives new objects. The
    /// printer calibrations that SetSpotColorDetail may update are no table of this database.
    /// </summary>
    public partial class CPDatabase
    {
        private readonly Dictionary<Guid, string> _spotColors = new Dictionary<Guid, string>();

        public SpotColor[] GetSpotColor()
        {
            lock (_lock)
            {
                // Each call parses every stored string again through ReadSpotColor.
                return _spotColors.Values.Select(ReadSpotColor).ToArray();
            }
        }

        public SpotColor[] GetSpotColorsForOutputType(Guid outputType)
        {
            lock (_lock)
            {
                // The database itself serves the calibration containers looked up for each detail.
                IDbCaliContainers caliContainers = this;
                // Keeps colours with an empty ContextID that have at least one detail whose
                // container exists and contains the printer type. A detail naming an unknown
                // container does not count. GetSpotColor takes _lock again, which a C# lock allows
                // on the same thread.
                return GetSpotColor().Where(s => s.ContextID == Guid.Empty && s.GetDetails().Any(d =>
                {
                    CaliContainer caliContainer = caliContainers.Get(d.CaliContainerID);
                    return caliContainer != null && caliContainer.ContainsPrinterType(outputType);
                })).ToArray();
            }
        }

        public bool SetSpotColor(SpotColor spotColor)
        {
            lock (_lock)
            {
                // Replaces any colour with the same ID. Only the XML text is stored, so later
                // changes to the spotColor object do not reach the table.
                _spotColors[spotColor.ID] = spotColor.GetXML(Guid.Empty);
                Save();
                return true;
            }
        }

        public bool SetSpotColorDetail(SpotColorDetail spotColorDetail, bool updateCalibrations)
        {
            lock (_lock)
            {
                string xml;
                // A detail with no parent, or whose parent colour is not stored, is refused with
                // false.
                if (spotColorDetail.ParentSpotColor == null || !_spotColors.TryGetValue(spotColorDetail.ParentSpotColor.ID, out xml))
                {
                    return false;
                }

                SpotColor stored = ReadSpotColor(xml);
                // The detail is merged into a colour rebuilt from the stored XML, not into the
                // caller's parent object, and that result is written back.
                stored.UpdateDetail(spotColorDetail, null);
                _spotColors[stored.ID] = stored.GetXML(Guid.Empty);
                Save();
                return true;
            }
        }

        public bool RemoveSpotColorDetail(Guid spotColorDetailID, out string errorMsg)
        {
            lock (_lock)
            {
                errorMsg = string.Empty;
                // Searches every stored colour for the detail ID; only the first colour that holds
                // it is changed.
                SpotColor stored = GetSpotColor().FirstOrDefault(s => s.GetDetail(spotColorDetailID) != null);
                if (stored == null)
                {
                    errorMsg = "No spot colour detail " + spotColorDetailID;
                    return false;
                }

                stored.RemoveDetail(spotColorDetailID, null);
                // A colour left with no details is dropped from the table rather than stored
                // empty.
                if (stored.HasDetail())
                {
                    _spotColors[stored.ID] = stored.GetXML(Guid.Empty);
                }
                else
                {
                    _spotColors.Remove(stored.ID);
                }

                Save();
                return true;
            }
        }

        private static SpotColor ReadSpotColor(string xml)
        {
            SpotColor spotColor = new SpotColor();
            spotColor.SetXML(xml, null);
            return spotColor;
        }
    }
}
