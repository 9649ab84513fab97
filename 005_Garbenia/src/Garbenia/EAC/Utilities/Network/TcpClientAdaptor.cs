/*
 * Wraps a TcpClient behind ITcpClient, either creating a new one or adopting an existing one, such
 * as a client accepted by TcpListenerAdaptor.
 */
using System.Net.Sockets;

using Garbenia.EAC.Utilities.IO;
using System;

namespace Garbenia.EAC.Utilities.Network
{
	public class TcpClientAdaptor : ITcpClient
	{
		private TcpClient _internalTcpClient;

		public TcpClientAdaptor()
		{
			_internalTcpClient = new TcpClient();
		}

		public TcpClientAdaptor(TcpClient tcpClient)
		{
			_internalTcpClient = tcpClient;
		}

		public IStream GetStream()
		{
			// Each call wraps the client's network stream in a new StreamAdaptor.
			return new StreamAdaptor(_internalTcpClient.GetStream());
		}

		public void Close()
		{
			_internalTcpClient.Close();
		}

		public ISocket Client
		{
			// Each read returns a new wrapper around the current socket, so two reads are
			// different objects.
			get { return new SocketAdaptor(_internalTcpClient.Client); }
            set { throw new NotImplementedException(); }
		}
        public void Connect(string hostAddress, int hostPort)
        {
            _internalTcpClient.Connect(hostAddress, hostPort);
        }
    }
}
