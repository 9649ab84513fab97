/*
 * Creates an ISslStream layered over an existing IStream, with callbacks that check the remote
 * certificate and choose the local one.
 */
using System.Net.Security;

using Garbenia.EAC.Utilities.IO;

namespace Garbenia.EAC.Utilities.Security
{
    public interface ISslStreamFactory
    {
        ISslStream Create(Garbenia.EAC.Utilities.IO.IStream innerStream, bool leaveInnerStreamOpen, RemoteCertificateValidationCallback userCertificateValidationCallback, LocalCertificateSelectionCallback userCertificateSelectionCallback);
    }
}
