using QUARORIO.CPTypes.Types;

namespace QUARORIO.CP.ICCDefaults
{
    /// <summary>
    /// The defaults of ICC colour management, as the system settings load them.
    /// </summary>
    public class ICCDefaultSettings : IICCDefaults
    {
        public ICCEngine ICCEngine { get; set; }
    }
}
