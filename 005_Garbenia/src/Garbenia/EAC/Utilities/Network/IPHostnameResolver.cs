/*
 * Turns an address string into an IPEndPoint, using an IP literal directly and otherwise resolving
 * the name through the injected IDns. The one-argument overload splits "host:port" and passes the
 * pieces to the two-argument overload, which calls Resolve only when parsing fails. Resolve takes
 * the first address returned, and a name with no addresses gives a null endpoint.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using Garbenia.EAC.Utilities.Log;

using log4net;

namespace Garbenia.EAC.Utilities.Network
{
    public class IPHostnameResolver
    {
        private readonly IDns _dns;

        public IPHostnameResolver(IDns dns)
        {
            _dns = dns;
        }

        public IPEndPoint GetEndPoint(string address, int port)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip))
            {
                ip = Resolve(address);

                // An unresolvable name returns null instead of throwing.
                if (ip == null) return null;
            }

            return new IPEndPoint(ip, port);
        }

        public IPEndPoint GetEndPoint(string endpointAddress)
        {
            if (string.IsNullOrEmpty(endpointAddress)) throw new ArgumentNullException("endpointAddress");

            string address;
            int port;

            // Splits on every colon but reads only pieces 0 and 1, e.g. "db01:5432" gives host
            // "db01" and port 5432.
            if (endpointAddress.Contains(":"))
            {
                var split = endpointAddress.Split(':');
                address = split[0];

                int portToCheck;
                if (int.TryParse(split[1], out portToCheck))
                    port = portToCheck;
                else
                    throw new FormatException("Could not parse '" + split[1] + "' as port");
            }
            else
                throw new ArgumentException("No port specified");

            return GetEndPoint(address, port);
        }

        private IPAddress Resolve(string hostname)
        {
            if (string.IsNullOrEmpty(hostname)) throw new ArgumentNullException("hostname");

            IPHostEntry host;
            try
            {
                host = _dns.GetHostEntry(hostname);
            }
            catch (ArgumentException)
            {
                // Rethrows with the host name in the message; the original exception is not kept
                // as the inner exception.
                throw new ArgumentException("Could not resolve '" + hostname + "'");
            }

            // A null entry or an empty address list counts as no address.
            if (host?.AddressList == null || host.AddressList.Length == 0) { return null; }

            // The first address is taken whatever its address family.
            return host.AddressList[0];
        }
    }

    /// <summary>
    /// Holds an address split into host name, IP and port; Port is nullable so an address with no
    /// port can be held.
    /// </summary>
    public class ParsedAddress
    {
        public string Hostname { get; set; }
        public IPAddress IPAddress { get; set; }
        public int? Port { get; set; }
    }
}
