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

        public const string Gloss = "Gloss";

        private static readonly string[] Cmyk = { "Cyan", "Magenta", "Yellow", "Black" };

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

        public bool IsGlossInInkColorDomain()
        {
            return Inks.Contains(Gloss);
        }

        public bool HasInkColorDomainCMYKMembers()
        {
            return Inks.Exists(ink => global::System.Array.IndexOf(Cmyk, ink) >= 0);
        }
    }
}
