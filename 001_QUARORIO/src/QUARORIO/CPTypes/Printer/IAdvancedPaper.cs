using System;

namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// A printer model's advanced settings for one paper type (print mode and the like), stored as
    /// XML; each model has its own class.
    /// </summary>
    public interface IAdvancedPaper : ICloneable
    {
    }
}
