using System;
using System.IO;
using System.Text;

namespace Branonia.Framework.Engine.Serialization
{
    /// <summary>
    /// Little-endian numbers, one byte a boolean, strings as UTF-8 after their length. Disposing
    /// leaves the stream open for its owner.
    /// </summary>
    public class BranoniaBinaryWriter : IBranoniaWriter
    {
        private readonly BinaryWriter _writer;

        public BranoniaBinaryWriter(Stream stream)
        {
            _writer = new BinaryWriter(stream, Encoding.UTF8, true);
        }

        public void Write(byte[] bytes, int index, int count)
        {
            _writer.Write(bytes, index, count);
        }

        public void Write(Int32 value)
        {
            _writer.Write(value);
        }

        public void Write(UInt64 value)
        {
            _writer.Write(value);
        }

        public void Write(string value)
        {
            _writer.Write(value);
        }

        public void Write(Boolean value)
        {
            _writer.Write(value);
        }

        /// <summary>
        /// Zero on a stream that cannot seek.
        /// </summary>
        public Int64 Position
        {
            get { return _writer.BaseStream.CanSeek ? _writer.BaseStream.Position : 0; }
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
