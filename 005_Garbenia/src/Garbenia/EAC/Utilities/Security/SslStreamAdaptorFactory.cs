/*
 * Builds SslStreamAdaptor instances behind ISslStreamFactory, passing every argument unchanged.
 * With leaveInnerStreamOpen false, closing the result also closes the inner stream.
 */
using System.Net.Security;
using Garbenia.EAC.Utilities.IO;

namespace Garbenia.EAC.Utilities.Security
{
    public class SslStreamAdaptorFactory : ISslStreamFactory
    {
        public ISslStream Create(IStream innerStream, bool leaveInnerStreamOpen, RemoteCertificateValidationCallback userCertificateValidationCallback, LocalCertificateSelectionCallback userCertificateSelectionCallback)
        {
            return new SslStreamAdaptor(innerStream, leaveInnerStreamOpen, userCertificateValidationCallback, userCertificateSelectionCallback);
        }
    }
}
