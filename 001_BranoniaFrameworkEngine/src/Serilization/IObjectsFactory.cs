using System;

namespace Branonia.Framework.Engine.Serilization
{
    /// <summary>
    /// Creates objects from type names while loading.
    /// </summary>
    public interface IObjectsFactory
    {
        Object Instanciate(Type type);
        Object Instanciate(string typeName);

        string GetTypeName(Type type);
        Type GetTypeValue(string typeName);

        /// <summary>
        /// Types must be registered before creating them by name.
        /// </summary>
        void RegisterTypes(Instantiator[] instantiators);
    }
}
