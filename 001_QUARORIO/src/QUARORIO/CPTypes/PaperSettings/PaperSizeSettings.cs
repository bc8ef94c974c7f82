using System;

namespace QUARORIO.CPTypes.PaperSettings
{
    /// <summary>
    /// One paper size: a sheet or a roll, its width and height in the length unit it names.
    /// </summary>
    public class PaperSizeSettings
    {
        public PaperSizeSettings(Guid id, string name, bool roll, double width, double height, Guid unitId)
        {
            ID = id;
            Name = name;
            Roll = roll;
            Width = width;
            Height = height;
            Unit = unitId;
        }

        public Guid ID { get; private set; }

        public string Name { get; private set; }

        public bool Roll { get; private set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public Guid Unit { get; set; }
    }
}
