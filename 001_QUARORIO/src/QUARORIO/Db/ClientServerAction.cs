using System;
using QUARORIO.PrnShared.Api.CpAction;

namespace QUARORIO.Db
{
    /// <summary>
    /// A row of the client/server action table: a print action this server asked the print service
    /// for, with the state and progress the print service reports.
    /// </summary>
    public class ClientServerAction
    {
        public Guid ID { get; set; }

        public Guid JobId { get; set; }

        public Guid PrinterId { get; set; }

        public CpActionState State { get; set; }

        public CpResponsePhases Phase { get; set; }

        public string PhasenMessage { get; set; }

        public int PhasenRepetition { get; set; }

        public int PhasenRepetitionsPlanned { get; set; }

        public int TotalCopies { get; set; }

        public int CurrentCopy { get; set; }

        public ClientServerAction Copy()
        {
            return (ClientServerAction)MemberwiseClone();
        }
    }
}
