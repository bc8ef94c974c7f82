using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

using System.Xml;

using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.Types;
using QUARORIO.Tools.XML;

using QUARORIO.Db;

namespace QUARORIO.CP.SystemImpl
{
    [ComVisible(false)]
    internal class MeasurementDevicePool : CPTypes.System.IMeasurementDevicePool
    {
        private Dictionary<Guid, MeasurementDeviceInfo> _allDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
        private Dictionary<Guid, MeasurementDeviceInfo> _internalDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
        private Dictionary<Guid, MeasurementDeviceInfo> _swFilterDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
        private Dictionary<Guid, MeasurementDeviceInfo> _externalDevices = new Dictionary<Guid, MeasurementDeviceInfo>();

        /// <summary>
        /// A single lock guards all four collections, so readers never see them part-way through a
        /// reload.
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// Construction loads the pool at once. The Create methods are the only way to build one.
        /// </summary>
        private MeasurementDevicePool(IDbCommon db)
        {
            this.InitPool(db);
        }

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="systemDB">System DB context for pool initialization</param>
        /// <returns></returns>
        public static CPTypes.System.IMeasurementDevicePool Create(CPTypes.System.ICPDatabase systemDB)
        {
            // Both factories end up in the same database-backed initialisation.
            return new MeasurementDevicePool(systemDB.DBCommon);
        }

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="db">Db context for pool initialization</param>
        /// <returns></returns>
        public static CPTypes.System.IMeasurementDevicePool Create(IDbCommon db)
        {
            return new MeasurementDevicePool(db);
        }

        /// <summary>
        /// Gets the ID of a measurement device, based on its name
        /// Returns an empty Guid if the device name is not found
        /// </summary>
        /// <param name="name">Measurement device name</param>
        /// <returns>Guid of device</returns>
        public Guid GetMeasurementDeviceID(String name)
        {
            lock (this._lockObj)
            {
                // When names repeat, whichever matching entry the enumeration meets first is
                // returned. Name comparison is ordinal and case-sensitive.
                foreach (KeyValuePair<Guid, MeasurementDeviceInfo> pair in this._allDevices)
                {
                    if (pair.Value.Name == name)
                    {
                        return pair.Key;
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the name of a measurement device, based on its ID
        /// Returns null (if is not in pool)
        /// </summary>
        /// <param name="id">Guid of measurement device</param>
        /// <returns>Device name</returns>
        public String GetMeasurementDeviceName(Guid id)
        {
            String DevName = String.Empty;
            lock (this._lockObj)
            {
                // An unknown ID gives null, unlike the name lookup, which gives Guid.Empty.
                if (!this._allDevices.ContainsKey(id))
                    return null;
                DevName = this._allDevices[id].Name;
            }
            return DevName;
        }


        /// <summary>
        /// Checks if a device is internal, by its ID
        /// </summary>
        /// <param name="id">Device ID</param>
        /// <returns>True if it's internal, false if it's not</returns>
        public bool IsInternalMeasurementDevice(Guid id)
        {
            // Membership in the internal collection is the only test. An unknown ID is therefore
            // reported as not internal.
            bool internalDevice = true;
            lock (this._lockObj)
            {
                if (!this._internalDevices.ContainsKey(id))
                    internalDevice = false;
            }
            return internalDevice;
        }

        /// <summary>
        /// Checks if a device has software filter, by its name.
        /// </summary>
        /// <param name="deviceName">Device Name</param>
        /// <returns>True if it has software filter, false if it doesn't</returns>
        public bool HasSoftwareFilter(string deviceName)
        {
            lock (_lockObj)
            {
                // This is a linear search by name. The ID overload below uses a dictionary lookup
                // instead.
                foreach (MeasurementDeviceInfo md in this._swFilterDevices.Values)
                {
                    if (md.Name == deviceName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if a device has software filter, by its id.
        /// </summary>
        /// <param name="id">Device ID</param>
        /// <returns>True if it has software filter, false if it doesn't</returns>
        public bool HasSoftwareFilter(Guid id)
        {
            bool swFilter = false;
            lock (_lockObj)
            {
                if (this._swFilterDevices.ContainsKey(id))
                    swFilter = true;
            }
            return swFilter;
        }

        /// <summary>
        /// Checks if a device has software filter, by its type.
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <returns></returns>
        public bool HasSoftwareFilter(MeasurementDeviceType deviceType)
        {
            lock (_lockObj)
            {
                foreach (MeasurementDeviceInfo md in this._swFilterDevices.Values)
                {
                    if (md.DevType == deviceType)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the default measurement device from pool
        /// Returns null if the pool isn't initialized, in the first place
        /// </summary>
        /// <returns>Default IDevice object</returns>
        public MeasurementDeviceInfo GetDefaultMeasurementDevice()
        {
            MeasurementDeviceInfo defMd = null;
            lock (this._lockObj)
            {
                foreach (KeyValuePair<Guid, MeasurementDeviceInfo> pair in this._allDevices)
                {
                    // the default measurement device is the one that has IsDefault property equals true
                    if (pair.Value.IsDefault)
                    {
                        defMd = pair.Value;
                        break;
                    }
                }
            }
            return defMd;
        }

        /// <summary>
        /// Returns the dictionary of all pool measurement devices.
        /// </summary>
        /// <returns>Dictionary of all pool measurement devices.</returns>
        public Dictionary<Guid, MeasurementDeviceInfo> GetAllMeasurementDevices()
        {
            Dictionary<Guid, MeasurementDeviceInfo> devices = null;
            lock (this._lockObj)
            {
                // A new dictionary is returned, so callers can change it without touching the
                // pool. The device objects themselves are shared.
                devices = new Dictionary<Guid, MeasurementDeviceInfo>(this._allDevices);
            }
            return devices;
        }

        /// <summary>
        /// Get external measurement devices plus internal given in parameter 
        /// </summary>
        /// <param name="internalDevices">The internal devices requested in addition to the external.</param>
        /// <returns>A list containing all external measurement devices and the requested internal ones.</returns>
        public Dictionary<Guid, MeasurementDeviceInfo> GetMeasurementDevices(List<MeasurementDeviceType> internalDevices)
        {
            Dictionary<Guid, MeasurementDeviceInfo> devices = null;
            lock (this._lockObj)
            {
                // This works on a copy, so the caller's additions never reach the pool.
                devices = new Dictionary<Guid, MeasurementDeviceInfo>(this._externalDevices);
                foreach (MeasurementDeviceType deviceType in internalDevices)
                {
                    // The fallback type is never added as an internal device, even when a caller
                    // asks for it.
                    if (deviceType != MeasurementDeviceType.Spectro_Baybe)
                    {
                        foreach (KeyValuePair<Guid, MeasurementDeviceInfo> pair in this._internalDevices)
                        {
                            if (pair.Value.DevType == deviceType)
                            {
                                // Requesting the same type twice finds the same device, so the key
                                // check prevents Add from throwing.
                                if (!devices.ContainsKey(pair.Key))
                                    devices.Add(pair.Key, pair.Value);
                                // Only the first internal device of each requested type is added.
                                break;
                            }
                        }
                    }
                }
            }
            return devices;
        }

        /// <summary>
        /// Get measurement devices that can be used for print profiling for the given internal spectrophotometer type
        /// </summary>
        /// <param name="internalDevice">Internal spectrophotometer type</param>
        /// <param name="stripPool">Pool that has measurement device to calibration strips information</param>
        /// <returns>List of available measurement device IDs and available calibration strips</returns>
        public Dictionary<Guid, IList<string>> GetMeasDevicesForPrinterWithCaliStrip(MeasurementDeviceType internalDevice,
            CPTypes.System.IStripPool stripPool)
        {
            Dictionary<Guid, IList<string>> measurementDevices = new Dictionary<Guid, IList<string>>();

            List<MeasurementDeviceType> intDevice = new List<MeasurementDeviceType>();
            intDevice.Add(internalDevice);

            Dictionary<Guid, MeasurementDeviceInfo> devices = this.GetMeasurementDevices(intDevice);
            if (devices == null || devices.Count == 0)
            {
                return measurementDevices;
            }
            else
            {
                foreach (Guid deviceId in devices.Keys)
                {
                    // GetMeasurementDevices always returns a new dictionary, so iterating its keys
                    // while calling the strip pool cannot change it.
                    StripCacheItem[] strips = stripPool.GetStripsForMeasurementDevice(deviceId);
                    if (strips != null && strips.Length > 0)
                    {
                        List<string> stripNames = new List<string>();
                        foreach (StripCacheItem strip in strips)
                        {
                            // Only profile linearisation strips count. A device with strips but
                            // none of this type is left out of the result.
                            if (strip.Type == StripType.profileLinearization)
                            {
                                stripNames.Add(strip.Name);
                            }
                        }
                        if (stripNames.Count > 0)
                        {
                            measurementDevices.Add(deviceId, stripNames);
                        }
                    }
                }
            }

            return measurementDevices;
        }

        /// <summary>
        /// Return the device ID associated to a measurement device type
        /// </summary>
        /// <param name="deviceType">The measurement device type</param>
        /// <returns>Device ID associated to a device type</returns>
        public Guid GetID(MeasurementDeviceType deviceType)
        {
            // The fallback type stands for unrecognised devices, so no single ID is returned for
            // it.
            if (deviceType == MeasurementDeviceType.Spectro_Baybe)
                return Guid.Empty;
            foreach (KeyValuePair<Guid, MeasurementDeviceInfo> pair in this._allDevices)
            {
                // When several devices share a type, the first one found is returned.
                if (pair.Value.DevType == deviceType)
                    return pair.Key;
            }
            Trace.TraceError(String.Format("{0}: {1}: {2}",
                this.GetType().ToString(),
                "GetID",
                String.Format("No GUID for device {0}", deviceType.ToString())));
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the measurement device from the pool
        /// </summary>
        /// <param name="id">Device ID</param>
        /// <returns>IDevice object</returns>
        public MeasurementDeviceInfo GetMeasurementDevice(Guid id)
        {
            lock (this._lockObj)
            {
                foreach (KeyValuePair<Guid, MeasurementDeviceInfo> pair in this._allDevices)
                {
                    if (id.Equals(pair.Key))
                        return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Initializes the list of measurement devices for the given CP installation
        /// </summary>
        /// <param name="db">Db context</param>
        /// <returns></returns>
        private void InitPool(IDbCommon db)
        {
            // Despite their names, this array holds the enum names and the one below holds the
            // values.
            String[] deviceTypesGetValues = Enum.GetNames(typeof(MeasurementDeviceType));
            if (deviceTypesGetValues == null || deviceTypesGetValues.Length == 0)
                return;
            Array deviceTypesGetNames = Enum.GetValues(typeof(MeasurementDeviceType));
            if (deviceTypesGetNames == null || deviceTypesGetNames.Length != deviceTypesGetValues.Length)
                return;

            lock (this._lockObj)
            {

                String devicesStr = String.Empty;
                if (db.GetMeasurementDevices(ref devicesStr) && devicesStr.Length > 0)
                {
                    // The collections are refilled only when the database call succeeds with
                    // non-empty text. Otherwise they keep what they hold, empty before the first read.
                    this._allDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
                    this._internalDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
                    this._externalDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
                    this._swFilterDevices = new Dictionary<Guid, MeasurementDeviceInfo>();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(devicesStr);

                    XmlNode mdevNode = XmlTool.GetXmlNode(xmlDoc.DocumentElement, "MeasurementDevice");

                    // The walk goes along siblings of the first MeasurementDevice node and stops
                    // at the first sibling with another name. Devices after such a node are never
                    // read.
                    while (mdevNode != null && mdevNode.Name == "MeasurementDevice")
                    {
                        String readAttribute = XmlTool.ReadXmlNode(mdevNode, "ID");
                        // A missing or malformed ID throws here, and the whole pool load fails
                        // with it.
                        Guid id = XmlConvert.ToGuid(readAttribute);

                        // The default flag comes from comparing the raw ID text with one fixed
                        // GUID string, so only that exact spelling matches. Upper-case or braced
                        // forms of the same GUID would not set it.
                        Boolean defDev = (readAttribute == "36ac99ef-4256-46e5-998c-6509d8430776") ? true : false;

                        String name = XmlTool.ReadXmlNode(mdevNode, "Name");

                        // HARDCODED FIX: remove references to Barbieri SpectroPad in any project using CPTools.dll
                        if (name.Equals("Barbieri SpectroPad"))
                        {
                            // A device with this one fixed name is dropped before it reaches any
                            // collection. The node must still advance here, or the loop would read
                            // the same node forever.
                            mdevNode = mdevNode.NextSibling;
                            continue;
                        }

                        readAttribute = XmlTool.ReadXmlNode(mdevNode, "IsInternal");
                        // XmlConvert accepts only "true", "false", "1" and "0". Lower-casing lets
                        // "True" pass, while any other text throws.
                        Boolean internalDevice = XmlConvert.ToBoolean(readAttribute.ToLower());

                        readAttribute = XmlTool.ReadXmlNode(mdevNode, "SoftwareFilter");
                        Boolean filter = XmlConvert.ToBoolean(readAttribute.ToLower());

                        readAttribute = XmlTool.ReadXmlNode(mdevNode, "Type");
                        // A Type text that matches no enum name keeps this value. Such devices are
                        // then skipped by GetMeasurementDevices and GetID.
                        MeasurementDeviceType type = MeasurementDeviceType.Spectro_Baybe; // external value 

                        // Names and values come from two arrays that the checks above require to
                        // have the same length. Index i in one therefore pairs with index i in the
                        // other.
                        for (int i = 0; i < deviceTypesGetValues.Length; i++)
                        {
                            if (readAttribute == deviceTypesGetValues[i])
                            {
                                type = (MeasurementDeviceType)deviceTypesGetNames.GetValue(i);
                                break;
                            }
                        }

                        MeasurementDeviceInfo md = new MeasurementDeviceInfo(id, name, internalDevice, defDev, type);

                        if (internalDevice)
                            this._internalDevices.Add(id, md);
                        else
                            this._externalDevices.Add(id, md);

                        if (filter)
                            this._swFilterDevices.Add(id, md);
                        // Add throws on a duplicate ID. Because the internal or external
                        // collection is filled first, a repeated ID stops initialisation with that
                        // collection already holding the first entry.
                        this._allDevices.Add(id, md);
                        mdevNode = mdevNode.NextSibling;
                    }
                }
            }
        }

    }
}
