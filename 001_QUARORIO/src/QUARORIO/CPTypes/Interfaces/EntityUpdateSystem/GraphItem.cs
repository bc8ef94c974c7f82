using System;

namespace QUARORIO.CPTypes.Interfaces.EntityUpdateSystem
{
    /// <summary>
    /// One edge of the dependency graph of the entities being uploaded: the entity Id is
    /// referred to by the entity ParentId.
    /// </summary>
    public class GraphItem
    {
        public Guid Id { get; set; }

        public Guid ParentId { get; set; }
    }
}
