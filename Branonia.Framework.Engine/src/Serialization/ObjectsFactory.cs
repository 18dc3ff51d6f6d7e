using System;
using System.Collections.Generic;

namespace Branonia.Framework.Engine.Serialization
{
    /// <summary>
    /// Instance factory for objects
    /// </summary>
    public class ObjectsFactory : IObjectsFactory
    {
        private readonly Dictionary<string, Type> _nameToType = new Dictionary<string, Type>();
        private readonly Dictionary<string, Func<object>> _nameToConstructor = new Dictionary<string, Func<object>>();
        private readonly Dictionary<Type, string> _typeToName = new Dictionary<Type, string>();
        private readonly Dictionary<Type, Func<object>> _typeToConstructor = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static ObjectsFactory Instance { get { return _instance.Value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        private ObjectsFactory()
        {
        }

        /// <summary>
        /// Creates a new instance of the specified type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object Instantiate(Type type)
        {
            // Unregistered types fall back to Activator, which needs a public parameterless
            // constructor.
            if (!_typeToConstructor.ContainsKey(type))
            {
                return Activator.CreateInstance(type);
            }
            return _typeToConstructor[type]();
        }

        /// <summary>
        /// Creates a new instance of the specified type by name.
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public object Instantiate(string typeName)
        {
            // Registered names take priority; otherwise the name is resolved as a type name and
            // null is returned if it cannot be found.
            if (_nameToConstructor.ContainsKey(typeName))
            {
                return _nameToConstructor[typeName]();
            }
            var type = Type.GetType(typeName);
            return type != null ? Activator.CreateInstance(type) : null;
        }
        
        /// <summary>
        /// Gets the name of the specified type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetTypeName(Type type)
        {
            if (type == null)
            {
                return null;
            }
            // Registered types save under their short name, others under the assembly-qualified
            // name, so GetTypeValue can read either form back.
            return !_typeToName.ContainsKey(type) ? type.AssemblyQualifiedName : _typeToName[type];
        }

        /// <summary>
        /// Gets the type of the specified type name.
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public Type GetTypeValue(string typeName)
        {
            // A null name makes ContainsKey throw ArgumentNullException.
            return !_nameToType.ContainsKey(typeName) ? Type.GetType(typeName) : _nameToType[typeName];
        }
        
        /// <summary>
        /// Registers a number of additional types to the factory.
        /// </summary>
        /// <param name="instantiators"></param>
        public void RegisterTypes(Instantiator[] instantiators)
        {
            // Entries are registered one at a time, so a failing entry does not stop the rest.
            foreach (var instantiator in instantiators)
            {
                Register(instantiator.Type, instantiator.TypeName, instantiator.Constructor);
            }
        }

        /// <summary>
        /// Registers the specified additional type to the factory.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="typeName"></param>
        /// <param name="constructor"></param>
        public void Register(Type type, string typeName, Func<object> constructor)
        {
            try
            {
                // A name or type already registered is ignored as a whole, so the four maps stay in
                // step. A null name or type throws here and is ignored too.
                if (_nameToType.ContainsKey(typeName) || _typeToName.ContainsKey(type))
                    return;
                _nameToType.Add(typeName, type);
                _nameToConstructor.Add(typeName, constructor);
                _typeToName.Add(type, typeName);
                _typeToConstructor.Add(type, constructor);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lazy creates the single instance on first access, and the default Lazy mode makes that
        /// creation thread-safe.
        /// </summary>
        private static readonly Lazy<ObjectsFactory> _instance = new Lazy<ObjectsFactory>(() => { return new ObjectsFactory(); });
    }
}
