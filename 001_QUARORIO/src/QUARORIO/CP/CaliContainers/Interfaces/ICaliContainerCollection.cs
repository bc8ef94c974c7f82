using System;
using System.Collections.Generic;

namespace QUARORIO.CP.CaliContainers.Interfaces
{
    /// <summary>
    /// The calibration sets an entity detail is made with, by what their bindings support.
    /// </summary>
    public interface ICaliContainerCollection
    {
        List<Guid> GetSupportedPrinterTypes();

        List<Guid> GetSupportedPaperTypes();
    }
}
