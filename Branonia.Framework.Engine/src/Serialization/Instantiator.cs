/*
 * Bundles a type with its name and a parameterless constructor, which ObjectsFactory.RegisterTypes
 * passes on to Register.
 */
using System;

namespace Branonia.Framework.Engine.Serialization
{
    public class Instantiator
    {
        public string TypeName;
        public Type Type;
        /// <summary>
        /// The factory's Instantiate calls this instead of Activator.CreateInstance once the type
        /// or name is registered.
        /// </summary>
        public Func<object> Constructor;

        public Instantiator(string typeName, Type type, Func<object> constructor)
        {
            TypeName = typeName;
            Type = type;
            Constructor = constructor;
        }
    }
}
