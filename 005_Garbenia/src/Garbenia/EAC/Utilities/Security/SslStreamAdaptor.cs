/*
 * Layers TLS over an IStream. The base adaptor is first built on the raw stream, then the
 * constructor wraps that stream in an SslStream and replaces the base field. The inherited read,
 * write and close calls therefore all pass through TLS. As SslStream requires, one of the
 * Authenticate methods must complete before any data is read or written.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using Garbenia.EAC.Utilities.IO;

namespace Garbenia.EAC.Utilities.Security
{
    public class SslStreamAdaptor : StreamAdaptor, ISslStream
    {
        private SslStream _internalSslStream;

        public SslStreamAdaptor(IStream innerStream, bool leaveInnerStreamOpen, RemoteCertificateValidationCallback userCertificateValidationCallback, LocalCertificateSelectionCallback userCertificateSelectionCallback)
            : base(innerStream.GetStream())
        {
            var s = innerStream.GetStream();

            _internalSslStream = new SslStream(s, leaveInnerStreamOpen, userCertificateValidationCallback, userCertificateSelectionCallback);
            _internalStream = _internalSslStream;
        }

        public void AuthenticateAsServer(X509Certificate serverCertificate, bool clientCertificateRequired, SslProtocols enabledSslProtocols, bool checkCertificateRevocation)
        {
            _internalSslStream.AuthenticateAsServer(serverCertificate, clientCertificateRequired, enabledSslProtocols, checkCertificateRevocation);
        }

        public void AuthenticateAsClient(string address)
        {
            _internalSslStream.AuthenticateAsClient(address);
        }
    }
}
