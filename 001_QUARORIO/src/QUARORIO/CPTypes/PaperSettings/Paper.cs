using System;

namespace QUARORIO.CPTypes.PaperSettings
{
    /// <summary>
    /// A paper instance: one paper type in one size.
    /// </summary>
    public class Paper
    {
        public Paper(Guid id, Guid typeId, Guid sizeId)
        {
            ID = id;
            TypeID = typeId;
            SizeID = sizeId;
        }

        public Guid ID { get; private set; }

        public Guid TypeID { get; private set; }

        public Guid SizeID { get; private set; }
    }
}
