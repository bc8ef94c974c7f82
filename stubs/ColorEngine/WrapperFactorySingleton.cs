// Stand-in for the factory of the native colour engine's COM wrappers (see ProfileCOMInfo.cs).
namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The one factory of the colour engine's wrapper objects.
    /// </summary>
    public class WrapperFactorySingleton
    {
        private static readonly WrapperFactorySingleton _factory = new WrapperFactorySingleton();

        public static WrapperFactorySingleton Factory
        {
            get { return _factory; }
        }

        public ProfileCOMInfo CreateProfileCOMInfo()
        {
            return new ProfileCOMInfo();
        }
    }
}
