using System;
using System.Collections;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// The devices a printer search found so far, and whether it has ended.
    /// </summary>
    public class PrinterSearchEventArgs : EventArgs
    {
        public PrinterSearchEventArgs(ArrayList printerList, bool searchComplete)
        {
            PrinterList = printerList;
            SearchComplete = searchComplete;
        }

        public ArrayList PrinterList { get; private set; }

        public bool SearchComplete { get; private set; }
    }

    public delegate void PrinterSearchListChangedEventHandler(object sender, PrinterSearchEventArgs e);

    /// <summary>
    /// A search for the devices of one printer type.
    /// </summary>
    public delegate ICommsItem[] GetPrintersFromTypeDelegate(Guid printerTypeId);

    /// <summary>
    /// A search for devices of any printer type.
    /// </summary>
    public delegate ICommsItem[] GetPrintersDelegate();
}
