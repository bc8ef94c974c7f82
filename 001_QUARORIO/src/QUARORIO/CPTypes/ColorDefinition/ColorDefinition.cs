namespace QUARORIO.CPTypes.ColorDefinition
{
    /// <summary>
    /// One colour of a spot set, with the gradation its values are measured in.
    /// </summary>
    public class ColorDefinition
    {
        public string Gradation { get; set; }
    }
}
