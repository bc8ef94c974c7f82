/*
 * Declares queries for a standard detail's colour space and profile checksum; each returns an
 * IQuarorioResult for the outcome and hands the value back through an out parameter.
 */
using System;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// What colour processing asks about a standard detail's profiles.
    /// </summary>
    public interface IColorProcessRequest
    {
        IQuarorioResult GetColorSpaceOfStandard(Guid standardDetailID, out ColorSpace standardColorSpace);

        IQuarorioResult GetStandardProfileInfo(Guid stdDetailID, bool isDotProof, out uint checksum);

        IQuarorioResult GetContextStandardProfileInfo(Guid stdDetailID, bool isDotProof, out uint checksum);
    }
}
