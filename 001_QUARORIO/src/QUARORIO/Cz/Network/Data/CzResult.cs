namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// Outcome of one exchange with the CoZone server. The server answers a command with Success
    /// and each accepted file chunk with RequestCompleted; the communicator reports a failure to
    /// reach the server under the same codes the server uses.
    /// </summary>
    public enum CzResult
    {
        Success,
        RequestCompleted,
        FileCorrupt,
        TransferError,
        ConnectionFailed,
        ServiceNotAvailable,
        Timeout,
        UnspecifiedError,
        UriAddressEmpty,
        UriAddressWrong,
        Unauthorized,
        WrongUsername,
        WrongPassword,
    }
}
