using System;
using System.Reflection;

namespace Branonia.Framework.Engine.Serialization
{
    /// <summary>
    /// Internal class for type convertions
    /// </summary>
    internal class LocalFieldInfo
    {
        /// <summary>
        /// Name of the property
        /// </summary>
        public string Name;

        /// <summary>
        /// Index of the property
        /// </summary>
        public ulong TypeIndex;

        /// <summary>
        /// Type of the property
        /// </summary>
        public Type PropertyType;

        /// <summary>
        /// Reference to the property
        /// </summary>
        public FieldInfo Property;
    }
    
    /// <summary>
    /// Internal class for type convertions
    /// </summary>
    internal class LocalPropertyInfo
    {
        /// <summary>
        /// Name of the property
        /// </summary>
        public string Name;

        /// <summary>
        /// Index of the property
        /// </summary>
        public ulong TypeIndex;

        /// <summary>
        /// Type of the property
        /// </summary>
        public Type PropertyType;

        /// <summary>
        /// Reference to the property
        /// </summary>
        public PropertyInfo Property;
    }
}
