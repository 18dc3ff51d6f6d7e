using System;

namespace Branonia.Framework.Engine.Serialization.Attributes
{
    /// <summary>
    /// Add this attribute to properties that will not be serialized when saving the entity
    /// </summary>
    public class BranoniaPropertyIgnoreAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BranoniaPropertyIgnoreAttribute()
        {
        }
    }
}
