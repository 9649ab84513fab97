/*
 * Byte-sized codes for the certificate kinds: server, server key, client and default client.
 */
namespace Garbenia.EAC.Utilities.Firmware
{
    public enum CertificateTypes : byte
    {
        Server = 0,
        ServerKey = 1,
        Client = 2,
        ClientDefault = 3,
    }
}
