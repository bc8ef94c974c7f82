using QUARORIO.CPTypes.Types;

namespace QUARORIO.CP.ICCDefaults
{
    /// <summary>
    /// The defaults of ICC colour management.
    /// </summary>
    public interface IICCDefaults
    {
        ICCEngine ICCEngine { get; set; }
    }
}
