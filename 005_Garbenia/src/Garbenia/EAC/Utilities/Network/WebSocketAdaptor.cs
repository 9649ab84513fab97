/*
 * Forwards every IWebSocket member to a wrapped System.Net.WebSockets.WebSocket. The async methods
 * await the inner call, so its exceptions surface from the returned task, and Dispose disposes the
 * wrapped socket, which this adaptor therefore owns.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Garbenia.EAC.Utilities.Network
{
    public class WebSocketAdaptor : IWebSocket
    {
        private readonly WebSocket _webSocket;

        public WebSocketAdaptor(WebSocket webSocket)
        {
            _webSocket = webSocket;
        }

        /// <summary>
        /// Read live from the wrapped socket, so it reflects closes made elsewhere.
        /// </summary>
        public WebSocketState State => _webSocket.State;

        public async Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage,
            CancellationToken cancellationToken)
        {
            await _webSocket.SendAsync(buffer, messageType, endOfMessage, cancellationToken);
        }

        public async Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
        {
            // The result reports the byte count received and whether the message ended; a large
            // message may need several calls.
            return await _webSocket.ReceiveAsync(buffer, cancellationToken);
        }

        public async Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken)
        {
            await _webSocket.CloseAsync(closeStatus, statusDescription, cancellationToken);
        }

        public void Abort()
        {
            // Ends the connection at once, with no close handshake, unlike CloseAsync.
            _webSocket.Abort();
        }

        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }
}
