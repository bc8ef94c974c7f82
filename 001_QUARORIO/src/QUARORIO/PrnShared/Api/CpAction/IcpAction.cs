using System;
using QUARORIO.PrnShared.Common.CpAction;

namespace QUARORIO.PrnShared.Api.CpAction
{
    /// <summary>
    /// An action the print service runs for this client, with its state and its response.
    /// </summary>
    public interface IcpAction
    {
        event EventHandler<StateChangedEventArgs<CpActionState>> StateChanged;

        CpActionResponse Response { get; }

        bool IsInEndState();
    }

    /// <summary>
    /// An action that prints.
    /// </summary>
    public interface IcpPrintJob : IcpAction
    {
    }

    /// <summary>
    /// The print of a proof job given as cpXML.
    /// </summary>
    public interface IcpCp05XmlPrintJob : IcpPrintJob
    {
        Guid JobId { get; }
    }
}
