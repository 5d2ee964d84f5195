// Stand-in for Mirror's NetworkWriter and NetworkReader (not the real library): byte arrays written with a size prefix (0 for null, else length + 1).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace Mirror {
    public class NetworkWriter {
        readonly List<byte> buffer = new List<byte>();

        public void WriteBytesAndSize(byte[] bytes) {
            var size = new byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(size, bytes == null ? 0u : (uint)bytes.Length + 1);
            buffer.AddRange(size);
            if (bytes != null) buffer.AddRange(bytes);
        }

        public byte[] ToArray() { return buffer.ToArray(); }
    }

    public class NetworkReader {
        readonly ArraySegment<byte> buffer;

        int position;
        int Remaining => buffer.Count - position;

        public NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes)) { }
        public NetworkReader(ArraySegment<byte> segment) { buffer = segment; }

        public byte[] ReadBytesAndSize() {
            uint size = BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
            return size == 0 ? null : Take((int)(size - 1)).ToArray();
        }

        Span<byte> Take(int count) {
            if (count < 0 || count > Remaining) throw new EndOfStreamException("ReadBytes out of range: " + count + " bytes with " + Remaining + " remaining");
            var span = buffer.AsSpan(position, count);
            position += count;
            return span;
        }
    }
}
