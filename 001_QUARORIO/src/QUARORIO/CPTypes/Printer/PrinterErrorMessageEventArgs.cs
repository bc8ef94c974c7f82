using System;

namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// The errors of a printer changed.
    /// </summary>
    public class PrinterErrorMessageEventArgs : EventArgs
    {
        public PrinterErrorMessageEventArgs(Guid printerId)
        {
            PrinterID = printerId;
        }

        public Guid PrinterID { get; private set; }
    }

    /// <summary>
    /// A printer measured the width of the paper loaded.
    /// </summary>
    public class PritnerPaperSizeEventArgs : EventArgs
    {
        public PritnerPaperSizeEventArgs(Guid printerId, double printerPaperWidth)
        {
            PrinterID = printerId;
            PrinterPaperWidth = printerPaperWidth;
        }

        public Guid PrinterID { get; private set; }

        public double PrinterPaperWidth { get; private set; }
    }
}
