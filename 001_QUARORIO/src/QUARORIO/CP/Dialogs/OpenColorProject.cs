using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// A project (an OpenColor standard) of an OpenColor server, as its JSON describes it.
    /// </summary>
    [DataContract]
    public class OpenColorProject
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember(Name = "LastChange")]
        private string _lastChange;

        /// <summary>
        /// When the project was last changed on the server, in UTC.
        /// </summary>
        public DateTime LastChange
        {
            get { return GetProjectDate(_lastChange); }
        }

        /// <summary>
        /// The calibration sets of the files loaded into the project; null before any are loaded.
        /// </summary>
        [DataMember]
        public List<OpenColorCaliSetFilter> CaliSetFilter { get; set; }

        /// <summary>
        /// The printer types the project's files are made for.
        /// </summary>
        [DataMember]
        public List<Guid> PrinterTypesFilter { get; set; }

        /// <summary>
        /// True when the project's files hold one of the calibration sets: a set made for one of
        /// the project's printer types and one of a filter's paper types.
        /// </summary>
        public bool ExistsCaliSet(List<QUARORIO.CP.CaliContainers.CaliContainer> caliSets)
        {
            return CaliSetFilter != null && PrinterTypesFilter != null && caliSets.Exists(c =>
                PrinterTypesFilter.Any(c.ContainsPrinterType) && CaliSetFilter.Exists(f => f.PaperTypeIds.Any(c.ContainsPaperType)));
        }

        public static OpenColorProject Create(string json)
        {
            return Read<OpenColorProject>(json);
        }

        /// <summary>
        /// A date as the server gives it (ISO 8601), in UTC; MinValue for none.
        /// </summary>
        public static DateTime GetProjectDate(string date)
        {
            return string.IsNullOrEmpty(date) ? DateTime.MinValue
                : DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        internal static T Read<T>(string json)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
