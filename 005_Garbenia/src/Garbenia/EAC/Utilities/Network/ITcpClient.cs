/*
 * Abstracts a TCP client connection: Connect opens a link to a host and port, Client exposes the
 * underlying socket and GetStream gives the data stream.
 */
using System.Net.Sockets;

using Garbenia.EAC.Utilities.IO;

namespace Garbenia.EAC.Utilities.Network
{
    public interface ITcpClient
    {
        ISocket Client { get; set; }
        IStream GetStream();
        void Close();
        void Connect(string hostAddress, int hostPort);
    }
}
