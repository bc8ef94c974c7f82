using System;
using System.Runtime.Serialization;

namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// An output condition of an OpenColor server: the names of its calibration, gamut and
    /// printer profile files, and whether it is published.
    /// </summary>
    [DataContract]
    public class OpenColorOutputCondition
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Calibration { get; set; }

        [DataMember]
        public string FullGamut { get; set; }

        [DataMember]
        public string Gamut { get; set; }

        [DataMember]
        public string PrinterICC { get; set; }

        [DataMember]
        public bool Published { get; set; }
    }
}
