using System;

namespace SimTargetManagement.Core
{
    /// <summary>
    /// One remote call as it reaches a skel: a method id, the caller's input buffers and the output
    /// buffers that the skel fills for the reply.
    /// </summary>
    public class RemoteCall
    {
        private readonly uint _methodId;
        private readonly byte[][] _inBuffers;
        private readonly byte[][] _outBuffers;

        /// <summary>
        /// Made by the caller that hands the call in; a null input buffer reads as size 0, and the
        /// output buffers start empty.
        /// </summary>
        public RemoteCall(uint methodId, byte[][] inBuffers, int numOutputBuffers)
        {
            _methodId = methodId;
            _inBuffers = inBuffers;
            _outBuffers = new byte[numOutputBuffers][];
            for (int i = 0; i < numOutputBuffers; i++)
            {
                _outBuffers[i] = new byte[0];
            }
        }

        public int NumInPutBuffers
        {
            get
            {
                return _inBuffers.Length;
            }
        }

        public int NumOutputBuffers
        {
            get
            {
                return _outBuffers.Length;
            }
        }

        public uint GetMethodId()
        {
            return _methodId;
        }

        /// <summary>
        /// Sets size to the length of input buffer index (0 where there is none); when len is above
        /// 0, copies up to len bytes of it, starting at offset, into buf.
        /// </summary>
        public void GetInBuf(int index, int offset, ref byte[] buf, int len, ref int size)
        {
            byte[] inBuffer = index < _inBuffers.Length ? _inBuffers[index] : null;
            size = inBuffer == null ? 0 : inBuffer.Length;
            if (len > 0)
            {
                Array.Copy(inBuffer, offset, buf, 0, Math.Min(len, size - offset));
            }
        }

        /// <summary>
        /// Writes len bytes of data into output buffer index at offset, growing the buffer as
        /// needed; size is then that buffer's length.
        /// </summary>
        public void PutBuffer(int index, int offset, byte[] data, int len, ref int size)
        {
            if (_outBuffers[index].Length < offset + len)
            {
                Array.Resize(ref _outBuffers[index], offset + len);
            }
            Array.Copy(data, 0, _outBuffers[index], offset, len);
            size = _outBuffers[index].Length;
        }

        /// <summary>
        /// The reply that the skel wrote into output buffer index.
        /// </summary>
        public byte[] GetOutBuf(int index)
        {
            return _outBuffers[index];
        }
    }
}
