/*
 * Exercises the network helpers over loopback: connection probing, name resolution through real or
 * fixed DNS, the TCP, stream, SSL stream and WebSocket adaptors, and the ARP lookup's input check.
 * Listeners bind port 0 so the system picks a free port, and each test stops its listener in
 * finally. Reads go through a helper that loops until the wanted count arrives. The WebSocket test
 * runs a hand-written handshake and single-frame server on a background task.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Garbenia.EAC.Utilities.IO;
using Garbenia.EAC.Utilities.Network;
using Garbenia.EAC.Utilities.Security;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class NetworkTests
    {
        /// <summary>
        /// Throws for the name bad and returns an empty address list for every other name, so any
        /// host-name lookup finds nothing. IP literals still resolve, as the first resolver case
        /// shows.
        /// </summary>
        private class FixedDns : IDns
        {
            public IPHostEntry GetHostEntry(string hostname)
            {
                if (hostname == "bad") throw new ArgumentException("bad name");
                return new IPHostEntry { AddressList = new IPAddress[0] };
            }
        }

        private static TcpListener StartListener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        private static int PortOf(TcpListener listener)
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// One read may return fewer bytes than asked, so this loops until count bytes have
        /// arrived. A read of 0 means the stream has ended; it stops the loop and leaves the rest
        /// of the buffer zero.
        /// </summary>
        private static byte[] Read(IStream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n = 1; read < count && n > 0; read += n)
                n = stream.EndRead(stream.BeginRead(buffer, read, count - read, null, null));
            return buffer;
        }

        [Fact]
        public void TcpConnectTest_returns_the_endpoint_of_a_listening_loopback_port_and_null_once_it_closes()
        {
            var listener = StartListener();
            var port = PortOf(listener);
            try
            {
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), Networking.TcpConnectTest("127.0.0.1", port));
            }
            finally
            {
                listener.Stop();
            }
            // Once the listener is stopped, the port refuses connections and the probe returns
            // null instead of throwing.
            Assert.Null(Networking.TcpConnectTest("127.0.0.1", port));
        }

        [Fact]
        public void DnsResolve_returns_an_IP_literal_as_it_is()
        {
            IPAddress address;
            string hostName;

            Assert.True(Networking.DnsResolve("127.0.0.1", out address, out hostName));
            Assert.Equal(IPAddress.Loopback, address);
            Assert.Equal(IPAddress.Loopback, Networking.DnsResolve("127.0.0.1"));
        }

        [Fact]
        public void IPHostnameResolver_resolves_localhost_with_the_port_through_DnsWrapper()
        {
            // localhost goes through the real DNS, so the test checks only that the address is
            // loopback, not which address family comes back.
            var endPoint = new IPHostnameResolver(new DnsWrapper()).GetEndPoint("localhost:4001");

            Assert.True(IPAddress.IsLoopback(endPoint.Address));
            Assert.Equal(4001, endPoint.Port);
        }

        [Theory]
        [InlineData("127.0.0.1:80", "127.0.0.1:80", null)]
        [InlineData("nowhere:80", null, null)]
        [InlineData("bad:80", null, typeof(ArgumentException))]
        [InlineData("door1", null, typeof(ArgumentException))]
        [InlineData("door1:x", null, typeof(FormatException))]
        [InlineData("", null, typeof(ArgumentNullException))]
        public void IPHostnameResolver_needs_a_port_and_gives_null_when_nothing_resolves(string address, string expected, Type error)
        {
            var resolver = new IPHostnameResolver(new FixedDns());

            if (error == null)
                Assert.Equal(expected, resolver.GetEndPoint(address)?.ToString());
            else
                Assert.IsType(error, Record.Exception(() => resolver.GetEndPoint(address)));
        }

        [Fact]
        public void IsSocketStillConnected_probes_without_changing_the_blocking_mode()
        {
            var listener = StartListener();
            try
            {
                var client = new TcpClient();
                client.Connect(IPAddress.Loopback, PortOf(listener));

                Assert.True(Networking.IsSocketStillConnected(client.Client));
                // Whatever the probe does to the socket while checking, it must leave it blocking
                // afterwards.
                Assert.True(client.Client.Blocking);
                client.Close();
                Assert.Throws<ArgumentNullException>(() => Networking.IsSocketStillConnected(null));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void GetMacAddress_parses_the_address_before_the_iphlpapi_call_that_Mono_lacks()
        {
            // The string overload parses the address first, so bad text fails with FormatException
            // before any native call. A valid address reaches the iphlpapi call, which is absent
            // under Mono.
            Assert.Throws<FormatException>(() => SendARPRequest.GetMacAddress("not an address"));
            Assert.Throws<DllNotFoundException>(() => SendARPRequest.GetMacAddress(IPAddress.Loopback));
        }

        [Fact]
        public void Tcp_and_stream_adaptors_carry_bytes_over_loopback()
        {
            // A plain listener is started and stopped only to learn a free port number, which the
            // adaptor then binds.
            var probe = StartListener();
            var port = PortOf(probe);
            probe.Stop();
            var listener = new TcpListenerAdaptor(IPAddress.Loopback, port);
            listener.Start();
            try
            {
                var client = new TcpClientAdaptor();
                client.Connect("127.0.0.1", port);
                var server = listener.AcceptTcpClient();

                // Both sockets describe the same connection from opposite ends.
                Assert.Equal(client.Client.LocalEndPoint, server.Client.RemoteEndPoint);
                client.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                Assert.Equal(new byte[] { 1, 2, 3 }, Read(server.GetStream(), 3));
                client.Close();
                server.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void SslStream_adaptors_authenticate_with_a_self_signed_certificate_and_carry_bytes()
        {
            // A self-signed CN=localhost certificate and key made for this test (password "pw").
            var certificate = new X509Certificate2(Path.Combine(TestEnvironment.RepositoryRoot,
                "tests", "InstallerCustomActions.Tests", "Utilities2", "localhost.pfx"), "pw");
            var listener = StartListener();
            try
            {
                var client = new TcpClientAdaptor();
                client.Connect("127.0.0.1", PortOf(listener));
                var server = new TcpClientAdaptor(listener.AcceptTcpClient());
                var factory = new SslStreamAdaptorFactory();
                var serverSsl = factory.Create(server.GetStream(), false, null, null);
                // The client's validation callback accepts the self-signed certificate. The server
                // needs no callback because it asks for no client certificate.
                var clientSsl = factory.Create(client.GetStream(), false, (sender, cert, chain, errors) => true, null);

                // Both handshakes must progress at the same time, so the server side runs on
                // another task while the client authenticates on this thread. The 10-second wait
                // keeps a stuck handshake from hanging the test.
                var serverSide = Task.Run(() => serverSsl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false));
                clientSsl.AuthenticateAsClient("localhost");
                Assert.True(serverSide.Wait(10000));
                clientSsl.Write(new byte[] { 4, 5, 6 }, 0, 3);

                Assert.Equal(new byte[] { 4, 5, 6 }, Read(serverSsl, 3));
                clientSsl.Close();
                serverSsl.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void WebSocketAdaptor_sends_and_receives_frames_after_a_loopback_handshake()
        {
            var listener = StartListener();
            try
            {
                var server = Task.Run(() => AnswerOneFrameInUpperCase(listener));
                var client = new ClientWebSocket();
                // The connect completes only after the background server has answered the upgrade
                // request.
                client.ConnectAsync(new Uri("ws://127.0.0.1:" + PortOf(listener) + "/"), CancellationToken.None).Wait(10000);
                var buffer = new byte[16];

                using (IWebSocket socket = new WebSocketAdaptor(client))
                {
                    socket.SendAsync(new ArraySegment<byte>(Encoding.ASCII.GetBytes("hi")), WebSocketMessageType.Text, true, CancellationToken.None).Wait(10000);
                    // The server replies with the same text in upper case, so receiving HI shows a
                    // full round trip through the adaptor.
                    var received = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;

                    Assert.Equal("HI", Encoding.ASCII.GetString(buffer, 0, received.Count));
                    Assert.Equal(WebSocketState.Open, socket.State);
                    // Abort sets the state to Aborted at once and drops the connection, which lets
                    // the server's final read return.
                    socket.Abort();
                    Assert.Equal(WebSocketState.Aborted, socket.State);
                }
                Assert.True(server.Wait(10000));
            }
            finally
            {
                listener.Stop();
            }
        }

        private static void AnswerOneFrameInUpperCase(TcpListener listener)
        {
            // Accepts one connection and acts as a minimal WebSocket server for a single text
            // frame.
            using (var connection = listener.AcceptTcpClient())
            {
                var stream = new StreamAdaptor(connection.GetStream());
                var request = new StringBuilder();
                // The upgrade request is read one byte at a time up to the blank line that ends
                // the headers, so no frame bytes are consumed along with it.
                while (!request.ToString().EndsWith("\r\n\r\n"))
                    request.Append((char)Read(stream, 1)[0]);
                var key = Regex.Match(request.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
                // The accept value is the Base64 SHA-1 of the client's key joined to the fixed
                // GUID the WebSocket protocol defines. The client refuses the handshake if this
                // value does not match.
                var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                var response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                stream.Write(response, 0, response.Length);

                // The low seven bits of the second header byte give the payload length, which
                // covers payloads under 126 bytes such as the two-byte text sent here. Client
                // frames are masked, so four mask bytes follow.
                var length = Read(stream, 2)[1] & 0x7F;
                var mask = Read(stream, 4);
                // Each payload byte is unmasked by XOR with the mask byte at its index modulo 4.
                var text = Encoding.ASCII.GetString(Read(stream, length).Select((b, i) => (byte)(b ^ mask[i % 4])).ToArray());
                // 0x81 marks a final text frame. Server frames carry no mask, so the second byte
                // is just the length.
                var reply = new byte[] { 0x81, (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text.ToUpper())).ToArray();
                stream.Write(reply, 0, reply.Length);
                // Blocks until the client sends more or closes, so the connection is not disposed
                // before the client has read the reply.
                Read(stream, 1);
            }
        }
    }
}
