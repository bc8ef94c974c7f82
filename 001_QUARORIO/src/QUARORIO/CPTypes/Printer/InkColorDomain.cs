using System.Collections.Generic;

namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// The inks a printer model prints with, and the ink sets it can print as additional layers
    /// (a white underlay, a varnish).
    /// </summary>
    public class InkColorDomain
    {
        public const string White = "White";

        public InkColorDomain(params string[] inks)
        {
            Inks = new List<string>(inks);
            AdditionalLayerInkColorSubDomainCollection = new List<InkColorDomain>();
        }

        public List<string> Inks { get; private set; }

        public List<InkColorDomain> AdditionalLayerInkColorSubDomainCollection { get; private set; }

        public bool IsWhiteInInkColorDomain()
        {
            return Inks.Contains(White);
        }
    }
}
