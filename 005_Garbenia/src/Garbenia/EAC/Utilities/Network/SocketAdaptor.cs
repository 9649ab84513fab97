/*
 * Wraps a Socket behind ISocket and exposes only its local and remote endpoints, read from the
 * wrapped socket on every access.
 */
using System.Net;
using System.Net.Sockets;

namespace Garbenia.EAC.Utilities.Network
{
	public class SocketAdaptor : ISocket
	{
		private Socket _internalSocket;

		public SocketAdaptor(Socket socket)
		{
			_internalSocket = socket;
		}

		public EndPoint LocalEndPoint
		{
			get { return _internalSocket.LocalEndPoint; }
		}

		public EndPoint RemoteEndPoint
		{
			get { return _internalSocket.RemoteEndPoint; }
		}
	}
}
