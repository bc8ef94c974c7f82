namespace QUARORIO.PrnShared.Api.CpAction
{
    /// <summary>
    /// The response of a cpXML print job: its progress and which of its copies prints.
    /// </summary>
    public class Cp05PrintJobResponse : IcpResponse, IProgress<CpResponsePhases>
    {
        public IProgress<CpResponsePhases> Progress
        {
            get { return this; }
        }

        public CpResponsePhases Phase { get; set; }

        public string PhasenMessage { get; set; }

        public int PhasenRepetition { get; set; }

        public int PhasenRepetitionsPlanned { get; set; }

        public int TotalCopies { get; set; }

        public int CurrentCopy { get; set; }
    }
}
