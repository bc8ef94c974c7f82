using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Caching
{
    /// <summary>
    /// The marks printed around a job, one section each; the job accessor writes each as an
    /// element of its name.
    /// </summary>
    public class Frame : IFrame
    {
        public string MarkDescription { get; set; } = string.Empty;

        public string PaperTint { get; set; } = string.Empty;

        public string BruttoMark { get; set; } = string.Empty;

        public string NettoMark { get; set; } = string.Empty;

        public string MiddleMark { get; set; } = string.Empty;
    }
}
