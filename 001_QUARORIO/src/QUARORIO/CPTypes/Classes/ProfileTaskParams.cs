using QUARORIO.CPTypes.Interfaces;

namespace QUARORIO.CPTypes.Classes
{
    /// <summary>
    /// How a profile is made: a preview at once, or the high-resolution profile with progress
    /// shown on taskFace.
    /// </summary>
    public class ProfileTaskParams
    {
        public bool HighRes;

        public IProgress taskFace;
    }
}
