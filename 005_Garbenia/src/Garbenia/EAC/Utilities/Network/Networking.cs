using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using Garbenia.EAC.Utilities.Application;

using log4net;

namespace Garbenia.EAC.Utilities.Network
{
	public static class Networking
	{
		private static ILog _log = LogManager.GetLogger("Networking");

		/// <summary>
		/// Returns true with the first non-loopback IPv4 address. An IP literal returns true even
		/// when the reverse lookup fails, and in that case hostName stays null.
		/// </summary>
		public static bool DnsResolve(string hostNameOrAddress, out IPAddress address, out string hostName, bool allowLoopback = false)
		{
			address = IPAddress.None;
			hostName = null;
			IPHostEntry hostEntry = null;
			try
			{
				// check if what they passed was actually an ip address first
				if (IPAddress.TryParse(hostNameOrAddress, out address))
				{
					// try to resolve the IP into a host name for the caller
					try
					{
						hostEntry = Dns.GetHostEntry(address);
						hostName = hostEntry.HostName;
					}
					catch (Exception) // ignore exceptions
					{
						hostName = null;
					}

					return true; // successfully returned an IPAddress
				}

				// Translate "LOCALHOST" into an empty host name, which resolves to the local host
				if (!string.IsNullOrEmpty(hostNameOrAddress) && (string.Compare(hostNameOrAddress.Trim().ToUpper(), "LOCALHOST") == 0))
				{
					hostNameOrAddress = string.Empty;
				}

				hostEntry = Dns.GetHostEntry(hostNameOrAddress);
				hostName = hostEntry.HostName;
				if (string.IsNullOrEmpty(hostName))
				{
					hostName = null;
				}
				foreach (var addr in hostEntry.AddressList)
				{
					if (IPAddress.IsLoopback(addr) == false)
					{
						// currently don't support IPv6
						if (addr.AddressFamily == AddressFamily.InterNetwork)
						{
							address = addr;
							return true;
						}
					}
				}

				// if only a loopback was returned and loopback is allowed, then return the Loopback IP
				if (allowLoopback && hostEntry != null && hostEntry.AddressList != null && hostEntry.AddressList.Contains(IPAddress.Loopback))
				{
					address = IPAddress.Loopback;
					return true;
				}
			}
			catch (Exception ex)
			{
				// Every failure is logged and reported as false, never thrown.
				_log.ErrorFormat("DnsResolve exception: {0}", ex);
			}
			return false; // failed to retrieve a v4 IPAddress
		}

		/// <summary>
		/// Like the bool overload, but returns null on failure. IP literals come back unchanged,
		/// with no family or loopback check.
		/// </summary>
		public static IPAddress DnsResolve(string hostNameOrAddress, bool allowLoopback = false)
		{
			IPAddress ip;
			if (IPAddress.TryParse(hostNameOrAddress, out ip))
			{
				return ip;
			}

			// Translate "LOCALHOST" into an empty host name, which resolves to the local host
			if (!string.IsNullOrEmpty(hostNameOrAddress) && (string.Compare(hostNameOrAddress.Trim().ToUpper(), "LOCALHOST") == 0))
			{
				hostNameOrAddress = string.Empty;
			}

			IPHostEntry hostEntry = null;
			try
			{
				hostEntry = Dns.GetHostEntry(hostNameOrAddress);
				if (hostEntry != null)
				{
					foreach (var addr in hostEntry.AddressList)
					{
						if (IPAddress.IsLoopback(addr) == false)
						{
							// currently don't support IPv6
							if (addr.AddressFamily == AddressFamily.InterNetwork)
							{
								return addr;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				_log.ErrorFormat("DnsResolve exception: {0}", ex);
			}

			// if only a loopback was returned and loopback is allowed, then return the Loopback IP
			if (allowLoopback && hostEntry != null && hostEntry.AddressList != null && hostEntry.AddressList.Contains(IPAddress.Loopback))
			{
				return IPAddress.Loopback;
			}

			return null; // failed to retrieve a v4 IPAddress
		}

		/// <summary>
		/// Returns the endpoint only if a TCP connection actually opened. The connection is closed
		/// at once, and any failure gives null. Connect blocks for as long as the operating
		/// system's connect attempt takes.
		/// </summary>
		public static IPEndPoint TcpConnectTest(string hostnameOrAddress, int port, bool allowLoopback = false)
		{
			var ip = DnsResolve(hostnameOrAddress, allowLoopback);
			if (ip != null)
			{
				try
				{
					var endPoint = new IPEndPoint(ip, port);

					using (var client = new TcpClient())
					{
						client.NoDelay = true;
						// Without lingering, the close at the end of the using block returns
						// immediately.
						client.LingerState = new LingerOption(false, 0); // no linger
						client.Connect(endPoint);
						if (client.Connected)
						{
							return endPoint;
						}
					}
				}
				catch (Exception)
				{
					// catch all exceptions to be safe
				}
			}
			return null;
		}

		/// <summary>
		/// Probes the connection with a zero-byte non-blocking send. WSAEWOULDBLOCK still counts as
		/// connected.
		/// </summary>
		public static bool IsSocketStillConnected(Socket socket)
		{
			ArgumentValidator.IsNotNull(socket, "socket");
			var blockingState = socket.Blocking;

			try
			{
				var tmp = new byte[1];
				socket.Blocking = false;
				socket.Send(tmp, 0, SocketFlags.None);

				return true;
			}
			catch (SocketException e)
			{
				// 10035 == WSAEWOULDBLOCK
				if (e.NativeErrorCode.Equals((int)SocketError.WouldBlock))
					return true;
				
				return false;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// Restores the caller's blocking mode whatever the probe did; a closed socket has
				// none left to restore.
				try { socket.Blocking = blockingState; } catch (ObjectDisposedException) { }
			}
		}
	}
}
