/*
 * Declares State, send, receive, close and abort with the same signatures as
 * System.Net.WebSockets.WebSocket, so an implementation can forward each call unchanged and
 * callers can depend on this interface instead of the concrete socket.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Garbenia.EAC.Utilities.Network
{
    /// <summary>
    /// The WebSocket operations that WebSocketAdaptor forwards.
    /// </summary>
    public interface IWebSocket : IDisposable
    {
        WebSocketState State { get; }
        Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken);
        Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken);
        Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken);
        void Abort();
    }
}
