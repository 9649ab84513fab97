using System;
using System.IO;

namespace Garbenia.EAC.Utilities.IO
{
    /// <summary>
    /// The stream operations that StreamAdaptor forwards, so that network and secure streams can be
    /// replaced in tests.
    /// </summary>
    public interface IStream
    {
        IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, Object state);
        int EndRead(IAsyncResult asyncResult);
        void Write(byte[] buffer, int offset, int count);
        bool CanRead { get; }
        bool CanWrite { get; }
        void Close();
        Stream GetStream();
    }
}
