using QUARORIO.CP.Printer;

namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// Advanced paper settings that need the model's media configuration while they are edited.
    /// </summary>
    public interface INeedsMediaConfigDuringEditing
    {
        void Begin(PrinterBase.MediaConfiguration mediaConfiguration);

        void End();
    }
}
