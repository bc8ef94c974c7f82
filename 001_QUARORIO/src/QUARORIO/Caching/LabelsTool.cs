/*
 * Turns a label into XML and back again.
 */
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.Interfaces.Labels;
using QUARORIO.Tools.XML;

namespace QUARORIO.Caching
{
    /// <summary>
    /// Reads and writes labels as Label elements.
    /// </summary>
    public class LabelsTool : ILabelsTool
    {
        public ILabel GetLabel(string labelXml)
        {
            // Reads into the concrete Label type, whose root element is Label.
            return GenericXmlClassSerializer<Label>.LoadXmlFromString(labelXml);
        }

        public string GetLabelXmlWithoutDeclaration(ILabel label)
        {
            // Writes by the label's run-time type, the same call JobAccessor.GetXmlFromLabel
            // makes.
            return GenericXmlTypeClassSerializer.SaveXmlToStringWithoutBody(label);
        }
    }
}
