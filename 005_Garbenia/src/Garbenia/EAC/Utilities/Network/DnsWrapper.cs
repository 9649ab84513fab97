/*
 * Forwards host-name lookups to the static Dns class through an instance implementing IDns.
 */
using System.Net;

namespace Garbenia.EAC.Utilities.Network
{
    public class DnsWrapper : IDns
    {
        #region Public Methods and Operators

        public IPHostEntry GetHostEntry(string hostname)
        {
            // Lookup failures from Dns are not caught here and reach the caller.
            return Dns.GetHostEntry(hostname);
        }

        #endregion
    }
}
