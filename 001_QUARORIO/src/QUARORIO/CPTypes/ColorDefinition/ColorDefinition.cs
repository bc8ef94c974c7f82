using QUARORIO.CPTypes.SpotColors;

namespace QUARORIO.CPTypes.ColorDefinition
{
    /// <summary>
    /// One colour of a spot set, with the gradation its values are measured in; as the colour of
    /// an image channel, its kind and name and the spot-colour database it was found in.
    /// </summary>
    public class ColorDefinition
    {
        public string Gradation { get; set; }

        public colorType ColorType { get; set; }

        public string ColorName { get; set; }

        public bool IsMultiICC { get; set; }

        public bool FoundInDB { get; set; }

        public SpotDbType SpotColorDbType { get; set; }

        public string SpotColorDbPath { get; set; }

        public string SpotColorDbSetName { get; set; }
    }
}
