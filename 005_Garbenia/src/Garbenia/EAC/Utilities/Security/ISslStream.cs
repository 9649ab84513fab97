using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Garbenia.EAC.Utilities.IO;

namespace Garbenia.EAC.Utilities.Security
{
    /// <summary>
    /// A secure stream: the stream operations plus the authentication that SslStreamAdaptor offers.
    /// </summary>
    public interface ISslStream : IStream
    {
        void AuthenticateAsServer(X509Certificate serverCertificate, bool clientCertificateRequired, SslProtocols enabledSslProtocols, bool checkCertificateRevocation);
        void AuthenticateAsClient(string address);
    }
}
