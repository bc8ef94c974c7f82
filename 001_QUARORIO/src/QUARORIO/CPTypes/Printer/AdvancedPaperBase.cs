namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// The base of the printer models' advanced paper settings.
    /// </summary>
    public abstract class AdvancedPaperBase : IAdvancedPaper
    {
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
