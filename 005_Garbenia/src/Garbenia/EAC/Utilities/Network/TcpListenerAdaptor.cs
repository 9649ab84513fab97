/*
 * Wraps a TcpListener on a given address and port behind ITcpListener; Start must come before
 * AcceptTcpClient.
 */
using System.Net;
using System.Net.Sockets;

namespace Garbenia.EAC.Utilities.Network
{
	public class TcpListenerAdaptor : ITcpListener
	{
		private TcpListener _internalTcpListener;

		public TcpListenerAdaptor(IPAddress localAddress, int port)
		{
			_internalTcpListener = new TcpListener(localAddress, port);
		}

		public void Start()
		{
			_internalTcpListener.Start();
		}

		public void Stop()
		{
			_internalTcpListener.Stop();
		}

		public ITcpClient AcceptTcpClient()
		{
			// Blocks until a client connects, then wraps it in a TcpClientAdaptor.
			return new TcpClientAdaptor(_internalTcpListener.AcceptTcpClient());
		}
	}
}
