using QUARORIO.Caching.Interfaces;

namespace QUARORIO.CPTypes.Interfaces.Labels
{
    /// <summary>
    /// Reads and writes a printer's label XML.
    /// </summary>
    public interface ILabelsTool
    {
        ILabel GetLabel(string labelXml);

        string GetLabelXmlWithoutDeclaration(ILabel label);
    }
}
