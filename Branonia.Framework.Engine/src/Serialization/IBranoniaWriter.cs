/*
 * Writes bytes, 32-bit and unsigned 64-bit integers, strings and booleans, exposing the current
 * position; disposable.
 */
using System;

namespace Branonia.Framework.Engine.Serialization
{
    public interface IBranoniaWriter : IDisposable
    {
        void Write(byte[] bytes, int index, int count);

        void Write(Int32 value);
        void Write(UInt64 value);

        void Write(string value);
        void Write(Boolean value);

        Int64 Position { get; }
    }
}
