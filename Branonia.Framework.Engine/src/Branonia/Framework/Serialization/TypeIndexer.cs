/*
 * Records a type with its numeric index and reflected member info, caching whether it is an array
 * or value type at construction; HeaderSize is left at zero here and is what ToString prints.
 */
using System;
using System.Reflection;

namespace Branonia.Framework.Serialization
{
    internal class TypeIndexer
    {
        public Type Type;
        public UInt64 Index;
        public TypeInfo TypeInfo;

        public bool IsValueType;
        public bool IsArray;

        public Int64 HeaderSize;

        public TypeIndexer(Type type, UInt64 index, TypeInfo typeInfo)
        {
            this.Type = type;
            this.Index = index;
            this.TypeInfo = typeInfo;

            this.IsArray = type.IsArray;
            this.IsValueType = type.IsValueType;
        }

        public override string ToString()
        {
            return this.HeaderSize.ToString();
        }
    }
}
