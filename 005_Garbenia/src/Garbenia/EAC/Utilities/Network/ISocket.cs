/*
 * Read-only view of a socket's local and remote endpoints.
 */
using System.Net;

namespace Garbenia.EAC.Utilities.Network
{
    public interface ISocket
    {
        EndPoint LocalEndPoint { get; }

        EndPoint RemoteEndPoint { get; }
    }
}
