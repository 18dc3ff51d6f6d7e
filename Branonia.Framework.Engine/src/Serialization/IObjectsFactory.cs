/*
 * Creates objects from a type or type name, maps between types and names, and registers
 * instantiators.
 */
using System;

namespace Branonia.Framework.Engine.Serialization
{
    public interface IObjectsFactory
    {
        Object Instantiate(Type type);
        Object Instantiate(string typeName);

        string GetTypeName(Type type);
        Type GetTypeValue(string typeName);

        void RegisterTypes(Instantiator[] instantiators);
    }
}
