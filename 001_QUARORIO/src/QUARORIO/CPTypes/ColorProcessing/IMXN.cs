using System;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// An MXN profile made from an OpenColor project.
    /// </summary>
    public interface IMXN
    {
        /// <summary>
        /// When the project the profile was made from was last changed.
        /// </summary>
        DateTime LastChangeDate { get; }
    }
}
