using System;

namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// One entry of a list the user interface shows: what kind of control it is, the entity it
    /// stands for, its group and name, and free text the list fills as it needs.
    /// </summary>
    public class GUIControlingElement
    {
        public GUIControlingType type;

        public Guid id;

        public Guid groupID;

        public string name;

        public string description;

        public string extraParams;
    }
}
