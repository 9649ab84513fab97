/*
 * Resolves a host name to an IPHostEntry, matching Dns.GetHostEntry.
 */
using System.Net;

namespace Garbenia.EAC.Utilities.Network
{
    public interface IDns
    {
        IPHostEntry GetHostEntry(string hostname);
    }
}
