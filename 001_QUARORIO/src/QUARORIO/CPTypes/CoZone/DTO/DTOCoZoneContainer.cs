using System;

namespace QUARORIO.CPTypes.CoZone.DTO
{
    /// <summary>
    /// A container chosen for upload (an exported entity) and, once uploaded, the record of it.
    /// </summary>
    public class DTOCoZoneContainer
    {
        public Guid ContainerId { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Checksum { get; set; }
    }
}
