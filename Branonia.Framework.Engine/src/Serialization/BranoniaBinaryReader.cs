/*
 * Forwards each typed read to a BinaryReader over the stream, using UTF-8 for strings.
 */
using System;
using System.IO;
using System.Text;

namespace Branonia.Framework.Engine.Serialization
{
    /// <summary>
    /// Reads what BranoniaBinaryWriter writes. Disposing leaves the stream open for its owner.
    /// </summary>
    public class BranoniaBinaryReader : IBranoniaReader
    {
        private readonly BinaryReader _reader;

        public BranoniaBinaryReader(Stream stream)
        {
            _reader = new BinaryReader(stream, Encoding.UTF8, true);
        }

        public byte[] ReadBytes(int count)
        {
            // BinaryReader.ReadBytes returns a shorter array at the end of the stream instead of
            // failing, so this check makes a short read throw EndOfStreamException like the other
            // reads.
            var bytes = _reader.ReadBytes(count);
            if (bytes.Length != count)
                throw new EndOfStreamException();
            return bytes;
        }

        public Int32 ReadInt32()
        {
            return _reader.ReadInt32();
        }

        public UInt64 ReadUInt64()
        {
            return _reader.ReadUInt64();
        }

        public string ReadString()
        {
            // Strings are length-prefixed, as BinaryWriter.Write(string) produces them.
            return _reader.ReadString();
        }

        public Boolean ReadBoolean()
        {
            return _reader.ReadBoolean();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
