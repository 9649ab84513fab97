/*
 * Exposes a Stream through IStream by passing each call to the wrapped stream. The field is public
 * and reassignable, so a derived adaptor can swap in a stream layered over the original. Every
 * forwarded call, GetStream included, then goes to that new stream.
 */
using System;
using System.IO;

namespace Garbenia.EAC.Utilities.IO
{
    public class StreamAdaptor : IStream
    {
        public Stream _internalStream;

        public StreamAdaptor(Stream stream)
        {
            _internalStream = stream;
        }

        public IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, Object state)
        {
            return _internalStream.BeginRead(buffer, offset, count, callback, state);
        }

        public int EndRead(IAsyncResult asyncResult)
        {
            return _internalStream.EndRead(asyncResult);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _internalStream.Write(buffer, offset, count);
        }

        public bool CanRead
        {
            get { return _internalStream.CanRead; }
        }

        public bool CanWrite
        {
            get { return _internalStream.CanWrite; }
        }

        /// <summary>
        /// Releases the wrapped stream; the adaptor cannot be used for I/O afterwards.
        /// </summary>
        public void Close()
        {
            _internalStream.Close();
            _internalStream.Dispose();
        }

        public Stream GetStream()
        {
            return _internalStream;
        }
    }
}
