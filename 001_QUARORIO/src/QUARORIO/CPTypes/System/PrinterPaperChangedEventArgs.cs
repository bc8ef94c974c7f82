using System;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The paper type and printer type whose paper settings changed.
    /// </summary>
    public class PrinterPaperChangedEventArgs : EventArgs
    {
        public PrinterPaperChangedEventArgs(Guid paperTypeID, Guid printerTypeID)
        {
            PaperTypeID = paperTypeID;
            PrinterTypeID = printerTypeID;
        }

        public Guid PaperTypeID { get; private set; }

        public Guid PrinterTypeID { get; private set; }
    }

    public delegate void PrinterTypePaperChangedEventHandler(object sender, PrinterPaperChangedEventArgs e);
}
