using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// One calibration set of an OpenColor project's files, by the paper types it is made for.
    /// </summary>
    [DataContract]
    public class OpenColorCaliSetFilter
    {
        [DataMember]
        public List<Guid> PaperTypeIds { get; set; }
    }
}
