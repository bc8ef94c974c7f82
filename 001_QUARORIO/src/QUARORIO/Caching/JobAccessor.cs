using QUARORIO.Caching.Interfaces;
using QUARORIO.Tools.XML;

namespace QUARORIO.Caching
{
    /// <summary>
    /// Writes the parts of a job as XML, each by its serialisable run-time type.
    /// </summary>
    public class JobAccessor : IJobAccessor
    {
        public string GetXmlFromLabel(ILabel label)
        {
            return GenericXmlTypeClassSerializer.SaveXmlToStringWithoutBody(label);
        }

        public string GetXmlFromFrame(IFrame frame)
        {
            return GenericXmlTypeClassSerializer.SaveXmlToStringWithoutBody(frame);
        }
    }
}
