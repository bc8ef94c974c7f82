/*
 * Contract for a session that exchanges data objects with the container server and tracks
 * connection health through a broken flag and an alive-error waiting time.
 */
using System.Security.Cryptography.X509Certificates;
using QUARORIO.Cz.Network.Data;
using QUARORIO.CPTypes.CoZone;

namespace QUARORIO.Cz.Publisher.Interfaces
{
    public interface ICommunicationSession
    {
        /// <summary>
        /// Exchanges the data.
        /// </summary>
        /// <param name="cpData">Container server data to be send</param>
        /// <returns></returns>
        CzResultData ExchangeData(CpDataObject cpData);
        int AliveErrorWaitingTime { get; }
        bool IsConnectionBroken { get; set; }
        CoZoneSettings CzAutenticationData { get; }
        /// <summary>
        /// The waiting time can be reset to a given value or incremented.
        /// </summary>
        void ResetAliveErrorWaitingTime(int val);
        void ResetSettings(CoZoneSettings settings);
        void IncrementAliveErrorWaitingTime();
    }
}
