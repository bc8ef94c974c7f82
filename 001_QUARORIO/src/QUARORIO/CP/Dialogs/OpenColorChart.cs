using System.Collections.Generic;

namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// A downloaded chart: its folder, its pages (PDF) and their measurement templates.
    /// </summary>
    public class OpenColorChart
    {
        public string Path { get; set; }

        public List<string> Charts { get; } = new List<string>();

        public List<string> Templates { get; } = new List<string>();

        public int PageNmber { get; set; }
    }
}
