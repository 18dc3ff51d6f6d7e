/*
 * Holds the reflected properties and fields of a type and looks among them for a string-typed
 * member named Id. One constructor also keeps local member descriptions; the other takes an
 * isValue flag that skips the Id lookup.
 */
using System.Linq;
using System.Reflection;
using Branonia.Framework.Engine.Serialization;

namespace Branonia.Framework.Serialization
{
    internal class TypeInfo
    {
        public FieldInfo IdField;
        public PropertyInfo Id;
        public PropertyInfo[] Properties;
        public FieldInfo[] Fields;
        public LocalPropertyInfo[] LocalProperties;
        public LocalFieldInfo[] LocalFields;

        public bool HasId;


        public TypeInfo(LocalPropertyInfo[] localProperties, PropertyInfo[] properties, LocalFieldInfo[] localFields, FieldInfo[] fields)
        {
            this.LocalProperties = localProperties;
            this.LocalFields = localFields;

            this.Properties = properties;
            this.Fields = fields;

            // Only a member named exactly Id whose type is string counts, so an Id of any other
            // type stays null here.
            this.Id = properties.FirstOrDefault(p => p.Name == "Id" && p.PropertyType == typeof(string));
            this.IdField = fields.FirstOrDefault(p => p.Name == "Id" && p.FieldType == typeof(string));
        }

        public TypeInfo(PropertyInfo[] properties, FieldInfo[] fields, bool isValue)
        {
            this.Properties = properties;
            this.Fields = fields;

            if (!isValue)
            {
                this.Id = properties.FirstOrDefault(p => p.Name == "Id" && p.PropertyType == typeof(string));
                this.IdField = fields.FirstOrDefault(p => p.Name == "Id" && p.FieldType == typeof(string));
            }

            // This constructor alone sets HasId: it is true when either an Id property or an Id
            // field was found, so with isValue true it is false.
            this.HasId = this.Id != null || this.IdField != null;
        }
    }
}
