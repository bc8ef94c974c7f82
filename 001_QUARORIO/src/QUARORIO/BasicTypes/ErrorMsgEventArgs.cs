using System;

namespace QUARORIO.BasicTypes
{
    /// <summary>
    /// The kind of a printer error: a licence or other run-time error of the server, or a status
    /// error the printer reports.
    /// </summary>
    public enum ErrorType
    {
        Runtime,
        Status,
    }

    /// <summary>
    /// The last error of a kind was cleared from a printer.
    /// </summary>
    public class ErrorMsgEventArgs : EventArgs
    {
        public ErrorMsgEventArgs(ErrorType type, string message)
        {
            Type = type;
            Message = message;
        }

        public ErrorType Type { get; private set; }

        public string Message { get; private set; }
    }
}
