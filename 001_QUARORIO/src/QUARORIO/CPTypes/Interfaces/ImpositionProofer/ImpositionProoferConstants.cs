using System;

namespace QUARORIO.CPTypes.Interfaces.ImpositionProofer
{
    /// <summary>
    /// The virtual imposition proofer, a printer type that prints to files and not to a device.
    /// </summary>
    public static class ImpositionProoferConstants
    {
        public static readonly Guid ImpositionProoferTypeId = new Guid("5b0e3c3e-2f1d-4a8e-9c55-0f4f6c1d7a21");
    }
}
