/*
 * Abstracts a TCP listener that is started and stopped, and hands out each accepted connection as
 * an ITcpClient.
 */
namespace Garbenia.EAC.Utilities.Network
{
    public interface ITcpListener
    {
        void Start();
        void Stop();
        ITcpClient AcceptTcpClient();
    }
}
