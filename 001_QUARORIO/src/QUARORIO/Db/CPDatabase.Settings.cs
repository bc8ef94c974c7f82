/*
 * Keeps remote sites as raw XML strings by their ID, and serves the measurement-device list. That
 * list is read on the first request and cached in _measurementDevices for the life of the object.
 * Site writes go through _lock and Save, and GetRemoteSites joins the stored strings unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using QUARORIO.BasicTools;

namespace QUARORIO.Db
{
    /// <summary>
    /// The remote-site table (each site's XML by its ID) and the measurement-device list. The
    /// device list is the file MeasurementDevices.xml in the app-data folder, else the list that
    /// ships with the program; it is read once.
    /// </summary>
    public partial class CPDatabase
    {
        public const string MeasurementDevicesFile = "MeasurementDevices.xml";

        private readonly Dictionary<Guid, string> _remoteSites = new Dictionary<Guid, string>();

        private string _measurementDevices;

        public bool GetRemoteSites(ref string xml)
        {
            lock (_lock)
            {
                // Site strings are appended as stored. Each was parsed once in UpdateRemoteSite,
                // so each is a single XML element.
                StringBuilder sites = new StringBuilder("<RemoteSites>");
                foreach (string site in _remoteSites.Values)
                    sites.Append(site);
                xml = sites.Append("</RemoteSites>").ToString();
                return true;
            }
        }

        public bool UpdateRemoteSite(string siteXml, bool overwrite)
        {
            Guid id;
            try
            {
                // The ID comes from the ID child. Text that is not XML, a missing ID element or
                // text that is not a GUID throws and gives false.
                id = new Guid((string)XElement.Parse(siteXml).Element("ID"));
            }
            catch (Exception)
            {
                return false;
            }

            lock (_lock)
            {
                // With overwrite true only an existing site is replaced; with false only a new one
                // is added. Adding an existing ID, or overwriting a missing one, returns false.
                if (_remoteSites.ContainsKey(id) != overwrite)
                    return false;
                _remoteSites[id] = siteXml;
                Save();
                return true;
            }
        }

        public bool RemoveRemoteSite(Guid id)
        {
            lock (_lock)
            {
                bool removed = _remoteSites.Remove(id);
                // Save runs even when nothing was removed; the result tells whether the ID was
                // there.
                Save();
                return removed;
            }
        }

        public bool GetMeasurementDevices(ref string xml)
        {
            lock (_lock)
            {
                // The list is loaded only once per CPDatabase, so later changes to the file are
                // not picked up by this object.
                if (_measurementDevices == null)
                {
                    string path = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), MeasurementDevicesFile);
                    // A file in the app-data folder takes precedence over the list embedded in the
                    // assembly as QUARORIO.Db.MeasurementDevices.xml.
                    if (File.Exists(path))
                    {
                        _measurementDevices = File.ReadAllText(path);
                    }
                    else
                    {
                        using (StreamReader shipped = new StreamReader(typeof(CPDatabase).Assembly.GetManifestResourceStream("QUARORIO.Db." + MeasurementDevicesFile)))
                            _measurementDevices = shipped.ReadToEnd();
                    }
                }
                xml = _measurementDevices;
                return true;
            }
        }
    }
}
