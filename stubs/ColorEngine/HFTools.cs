// Stand-in for the native colour engine's profile tools (a COM component of the product's colour
// engine, not available here); see ProfileAccess.cs.
namespace QUARORIO.CPInterop
{
    /// <summary>
    /// The profile tools of the colour engine.
    /// </summary>
    public class HFTools
    {
        private readonly ProfileAccess _profileAccess = new ProfileAccess();

        public ProfileAccess ProfileAccess
        {
            get { return _profileAccess; }
        }
    }
}
