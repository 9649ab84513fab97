/*
 * Looks up the MAC address for an IPv4 address through SendARP in Windows' iphlpapi.dll. The
 * address text is parsed, packed into an int, and passed as the destination with source 0. On
 * success the six returned bytes are formatted as dash-separated hex. Otherwise the return code is
 * mapped to a message, logged through LogConfiguration at DEBUG or WARN, and UNKNOWN is returned.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

using Garbenia.EAC.Utilities.Log;

using log4net;

namespace Garbenia.EAC.Utilities.Network
{
	public static class SendARPRequest
	{
		private static ILog _log = LogManager.GetLogger("Networking");

		internal const int ERROR_BAD_NET_NAME = 67;
		internal const int ERROR_BUFFER_OVERFLOW = 111;
		internal const int ERROR_GEN_FAILURE = 31;
		internal const int ERROR_INVALID_PARAMETER = 87;
		internal const int ERROR_INVALID_USER_BUFFER = 1784;
		internal const int ERROR_NOT_FOUND = 1168;
		internal const int ERROR_NOT_SUPPORTED = 50;

		/// <summary>
		/// Returned on every failure, so callers compare against it instead of catching exceptions.
		/// </summary>
		public const string UNKNOWN = "UNKNOWN";

		[DllImport("iphlpapi.dll", ExactSpelling = true)]
		public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref int PhyAddrLen);

		public static string GetMacAddress(IPAddress ipAddress, bool debugLogging = true)
		{
			return GetMacAddress(ipAddress.ToString(), debugLogging);
		}

		public static string GetMacAddress(string ipAddress, bool debugLogging = true)
		{
			// IPAddress.Parse throws FormatException on bad text; this address is sent as the ARP
			// destination.
			var srcIP = IPAddress.Parse(ipAddress);
			var macAddr = new byte[6];
			// The buffer length goes in by reference and SendARP may update it; the result below
			// still formats all six bytes.
			var macAddrLen = macAddr.Length;

			var returnValue = SendARP(GetAddressBytesAsInt(srcIP), 0, macAddr, ref macAddrLen);

			if (returnValue == 0)
			{
				// E.g. "00-1A-2B-3C-4D-5E".
				var hexValue = BitConverter.ToString(macAddr, 0, 6);

				_log.Info("ARP Request for " + ipAddress + " returned MAC Address of " + hexValue);

				return hexValue;
			}

			string reason;
			switch (returnValue)
			{
				case ERROR_BAD_NET_NAME:
					reason = "The network name cannot be found.";
					break;
				case ERROR_BUFFER_OVERFLOW:
					reason = "The file name is too long.";
					break;
				case ERROR_GEN_FAILURE:
					reason = "A device attached to the system is not functioning.";
					break;
				case ERROR_INVALID_PARAMETER:
					reason = "The parameter is incorrect.";
					break;
				case ERROR_INVALID_USER_BUFFER:
					reason = "The supplied user buffer is not valid for the requested operation.";
					break;
				case ERROR_NOT_FOUND:
					reason = "Element not found.";
					break;
				case ERROR_NOT_SUPPORTED:
					reason = "The request is not supported.";
					break;
				default:
					reason = "Unknown error";
					break;
			}

			var thisLogger = new LogConfiguration();
			// Logged at DEBUG when debugLogging is true and at WARN otherwise, to the logger named
			// "Network"; LogMessage writes nothing if no current logger has that name.
			thisLogger.LogMessage(debugLogging ? "DEBUG" : "WARN", "Network", string.Format("SendARP returned the value {0} for IP Address {1}, corresponding message: {2}", returnValue, ipAddress, reason));

			return UNKNOWN;
		}

		private static int GetAddressBytesAsInt(IPAddress address)
		{
			var result = 0;
			var addressBytes = address.GetAddressBytes();

			for (var i = 3; i >= 0; i--)
			{
				result <<= 8;
				result += addressBytes[i];
			}

			return result;
		}
	}
}
