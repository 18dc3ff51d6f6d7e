using System;

namespace Branonia.Framework.Engine.Serialization
{
    /// <summary>
    /// Reads values in the order IBranoniaWriter wrote them.
    /// </summary>
    public interface IBranoniaReader : IDisposable
    {
        /// <summary>
        /// Reads exactly count bytes.
        /// </summary>
        byte[] ReadBytes(int count);

        Int32 ReadInt32();
        UInt64 ReadUInt64();

        string ReadString();
        Boolean ReadBoolean();
    }
}
