using System;
using System.Buffers;
using System.IO;

namespace ConsoleApp1
{
    /// <summary>
    /// A growing byte buffer that Cbor.Serialize writes into; CopyTo writes the bytes written so far
    /// to a stream.
    /// </summary>
    public class ArrayBufferWriter : IBufferWriter<byte>
    {
        private readonly ArrayBufferWriter<byte> _buffer;

        public ArrayBufferWriter(int initialCapacity)
        {
            _buffer = new ArrayBufferWriter<byte>(initialCapacity);
        }

        public void Advance(int count) => _buffer.Advance(count);

        public Memory<byte> GetMemory(int sizeHint = 0) => _buffer.GetMemory(sizeHint);

        public Span<byte> GetSpan(int sizeHint = 0) => _buffer.GetSpan(sizeHint);

        public void CopyTo(Stream stream) => stream.Write(_buffer.WrittenSpan);
    }
}
