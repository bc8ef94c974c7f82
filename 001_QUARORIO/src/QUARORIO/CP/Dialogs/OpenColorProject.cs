using System;
using System.Globalization;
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
