/*
 * Converts object graphs to and from a binary stream through IBranoniaWriter and IBranoniaReader,
 * and can also render a graph as JSON-like text or as C# source that registers the types it met.
 * The full format works in stages. FillTypesMap and FillObjectsMap first walk the graph to collect
 * every type and every object carrying a string Id. Serialize then writes a type table, an object
 * table, the body of each identified object and finally the root, and Deserialize reads them back
 * in that same order. The lite format writes a type name before each value and writes identified
 * objects only as Id strings, which the caller resolves through an IObjectsSource. The type map is
 * kept on the instance and is shared by serialization, JSON output, deserialization and source
 * generation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Serialization;
using TypeInfo = Branonia.Framework.Serialization.TypeInfo;

namespace Branonia.Framework.Engine.Serialization
{
    /// <summary>
    /// A process-wide instance is reached through Instance. The private constructor is also called
    /// by the static clone helpers so that they get their own type map and leave the shared
    /// instance's map alone.
    /// </summary>
    public class BranoniaSerializer
    {
        /// <summary>
        /// Lazy builds the shared serializer on the first read of Instance and returns that same
        /// object afterwards.
        /// </summary>
        private static readonly Lazy<BranoniaSerializer> _instance = new Lazy<BranoniaSerializer>(() => new BranoniaSerializer());

        /// <summary>
        /// Every serializer instance returns the same ObjectsFactory.Instance, so types registered
        /// through Factory are seen by all instances, unlike the name dictionaries below, which
        /// belong to one instance.
        /// </summary>
        public IObjectsFactory Factory
        {
            get { return ObjectsFactory.Instance; }
        }

        public static BranoniaSerializer Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Every stream entry point gets its writer here and disposes it through a using block, so
        /// the wire encoding of numbers, strings and byte blocks is whatever BranoniaBinaryWriter
        /// does.
        /// </summary>
        private IBranoniaWriter ConstructWriter(Stream stream)
        {
            return new BranoniaBinaryWriter(stream);
        }

        /// <summary>
        /// Counterpart of ConstructWriter; the reader must decode exactly what BranoniaBinaryWriter
        /// encodes, or every later read goes out of step.
        /// </summary>
        private IBranoniaReader ConstructReader(Stream stream)
        {
            return new BranoniaBinaryReader(stream);
        }

        #region types registration

        /// <summary>
        /// These two maps are filled together by RegisterType and are checked before the factory in
        /// both directions, so a registration here overrides the factory's naming for this instance
        /// only.
        /// </summary>
        private readonly Dictionary<string, Type> _typeNameToType = new Dictionary<string, Type>();
        private readonly Dictionary<Type, string> _typeToTypeName = new Dictionary<Type, string>();

        private BranoniaSerializer()
        {
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the name, or the type, is already present,
        /// so each name and each type can be registered once per instance.
        /// </summary>
        public void RegisterType(Type type, string name)
        {
            _typeNameToType.Add(name, type);
            _typeToTypeName.Add(type, name);
        }

        /// <summary>
        /// A null type skips the local lookup and is handed to the factory. Names returned here are
        /// the keys of _typesMap, so a type has to map to the same name on every call for the map
        /// lookups in the writer to succeed.
        /// </summary>
        public string GetTypeName(Type type)
        {
            if (type != null && _typeToTypeName.ContainsKey(type))
                return _typeToTypeName[type];
            return Factory.GetTypeName(type);
        }

        /// <summary>
        /// When the name is unknown both locally and to the factory, the factory's result is
        /// returned as it is. Deserialize treats a null result as an unknown type.
        /// </summary>
        public Type GetTypeValue(string name)
        {
            if (name != null && _typeNameToType.ContainsKey(name))
                return _typeNameToType[name];
            return Factory.GetTypeValue(name);
        }

        /// <summary>
        /// Makes a deep copy by a full round trip in memory. ToArray copies the written bytes into
        /// a new stream that starts at position 0. Passing true means string Id members of the
        /// copies are not assigned from the stream. Serializing still writes generated Ids into any
        /// original object whose Id was empty.
        /// </summary>
        public static object CloneObject(object o)
        {
            var serializer = new BranoniaSerializer();
            var stream = new MemoryStream();
            serializer.Serialize(o, stream);
            return serializer.Deserialize(new MemoryStream(stream.ToArray()), true);
        }

        /// <summary>
        /// Copies only the top level. The clone is created through the factory and its members are
        /// read back from the lite stream, so nested objects that have a string Id are looked up in
        /// source by Id instead of being copied. With newId set, members named Id are not assigned.
        /// </summary>
        public static object CloneObjectLight(object o, IObjectsSource source, bool newId)
        {
            var clone = Instance.Factory.Instantiate(o.GetType());
            var serializer = new BranoniaSerializer();
            var stream = new MemoryStream();
            serializer.SerializePropertiesLite(o, stream);
            serializer.DeserializePropertiesLite(clone, new MemoryStream(stream.ToArray()), source, newId);

            return clone;
        }

        /// <summary>
        /// The object itself is written without a type name, only its member values in filter
        /// order, so reading it back needs an existing instance of the same type. The returned
        /// Source holds each identified object met, keyed by Id, because only their Ids go into the
        /// stream.
        /// </summary>
        public IObjectsSource SerializePropertiesLite(object o, Stream stream)
        {
            var objects = new Dictionary<string, object>();
            using (IBranoniaWriter writer = ConstructWriter(stream))
            {
                WritePropertiesLite(o, writer, objects);
            }

            return new Source(objects);
        }

        /// <summary>
        /// Assigns the stored values to the members of o in the order FilterProperties and
        /// FilterFields give for its type, so o must be of the type that was written.
        /// </summary>
        public void DeserializePropertiesLite(object o, Stream stream, IObjectsSource objectsSource, bool newIds = false)
        {
            using (IBranoniaReader reader = ConstructReader(stream))
            {
                ReadObjectPropertiesLite(o, reader, objectsSource, newIds);
            }
        }

        /// <summary>
        /// Unlike SerializePropertiesLite, the value is written with its type name, so
        /// DeserializeLite can create it. If o itself has a string Id, only that Id is written and
        /// the returned source is needed to get the object back.
        /// </summary>
        public IObjectsSource SerializeLite(object o, Stream stream)
        {
            var objects = new Dictionary<string, object>();
            using (IBranoniaWriter writer = ConstructWriter(stream))
            {
                WriteSubObjectLite(o, writer, objects);
            }

            return new Source(objects);
        }

        /// <summary>
        /// Reads one value written by SerializeLite. Identified objects are not built but fetched
        /// from objectsSource by Id, so the caller must pass a source that holds them, such as the
        /// one SerializeLite returned.
        /// </summary>
        public object DeserializeLite(Stream stream, IObjectsSource objectsSource)
        {
            using (IBranoniaReader reader = ConstructReader(stream))
            {
                return ReadSubObjectLite(reader, objectsSource);
            }
        }

        #endregion

        #region generation from json

        /// <summary>
        /// Writes the members of value as a brace block, one "name:value," per line, with member
        /// names and strings written without quotes. It relies on _typesMap already holding the
        /// type of value, which ConvertToJson ensures by filling the map first.
        /// </summary>
        private void WriteJsonProperties(string tabs, object value, StringWriter writer,
            Dictionary<string, ObjectIndexer> objectMap)
        {
            if (value == null) return;

            writer.WriteLine("{");
            writer.Write(tabs);

            Type type = value.GetType();
            TypeInfo info = _typesMap[GetTypeName(type)].TypeInfo;
            foreach (PropertyInfo propertyInfo in info.Properties)
            {
                writer.Write(propertyInfo.Name);
                writer.Write(":");
                // Each nesting level adds four spaces to the indent that follows a line break.
                WriteJsonSubObject(tabs + "    ", propertyInfo.GetValue(value), writer, objectMap);
                writer.WriteLine(",");
                writer.Write(tabs);
            }

            foreach (FieldInfo fieldInfo in info.Fields)
            {
                writer.Write(fieldInfo.Name);
                writer.Write(":");
                WriteJsonSubObject(tabs + "    ", fieldInfo.GetValue(value), writer, objectMap);
                writer.WriteLine(",");
                writer.Write(tabs);
            }

            writer.WriteLine("}");
            writer.Write(tabs);
        }

        /// <summary>
        /// The checks run in this order: null, delegate, dictionary, list, string, value type and
        /// then plain object. A string is IEnumerable but not IList, so it reaches the string
        /// branch. Dictionaries are rendered as a list of {key,value} pairs.
        /// </summary>
        private void WriteJsonSubObject(string tabs, object value, StringWriter writer,
            Dictionary<string, ObjectIndexer> objectMap)
        {
            if (value == null)
            {
                writer.Write("null");
                return;
            }

            Type type = value.GetType();

            if (type.IsSubclassOf(typeof (MulticastDelegate)))
            {
                writer.Write("null");
                return;
            }

            if (value is IDictionary)
            {
                IDictionary dictionary = value as IDictionary;
                writer.WriteLine("[");
                writer.Write(tabs);

                ICollection keys = dictionary.Keys;
                foreach (object key in keys)
                {
                    writer.Write("{");
                    WriteJsonSubObject(tabs, key, writer, objectMap);
                    writer.Write(",");

                    object objOfKey = dictionary[key];
                    WriteJsonSubObject(tabs, objOfKey, writer, objectMap);
                    writer.WriteLine("},");
                    writer.Write(tabs);
                }

                writer.Write("]");
            }
            else if (value is IList || (objectMap.GetType().IsArray))
            {
                var _objects = value as IEnumerable;

                writer.WriteLine("[");
                writer.Write(tabs);
                foreach (object v in _objects)
                {
                    WriteJsonSubObject(tabs, v, writer, objectMap);
                    writer.WriteLine(",");
                    writer.Write(tabs);
                }
                writer.Write("]");
            }
            else if (type == typeof (string))
            {
                writer.Write((string) value);
            }
            else if (type.IsValueType)
            {
                // Value types are shown as Base64 of their raw bytes. For example, an enum holding
                // 3 becomes the single byte 03, which is written as "Aw==".
                byte[] buffer = StructToBytes(value);
                writer.Write(Convert.ToBase64String(buffer));
            }
            else
            {
                // A type that is not in the map writes nothing at all, which leaves the member
                // name and colon with an empty value.
                if (!_typesMap.ContainsKey(GetTypeName(type)))
                {
                    return;
                }

                TypeIndexer indexer = _typesMap[GetTypeName(type)];

                // An object that has an Id is written only as its Id string and is never expanded
                // inline, so shared references and cycles between such objects do not recurse.
                if (indexer.TypeInfo.HasId)
                {
                    writer.Write(indexer.TypeInfo.Id != null
                        ? (string) indexer.TypeInfo.Id.GetValue(value)
                        : (string) indexer.TypeInfo.IdField.GetValue(value));
                }
                else
                {
                    WriteJsonProperties(tabs, value, writer, objectMap);
                }
            }
        }

        /// <summary>
        /// The type map is rebuilt from o before writing. As in Serialize, FillObjectsMap writes a
        /// generated Id into each reachable object whose Id member is empty. The object map is used
        /// only to drive that walk.
        /// </summary>
        public string ConvertToJson(object o)
        {
            var objectMap = new Dictionary<string, ObjectIndexer>();
            _typesMap.Clear();
            FillObjectsMap(o, objectMap);

            var writer = new StringWriter();
            WriteJsonProperties("    ", o, writer, objectMap);
            return writer.ToString();
        }

        #endregion

        #region sources generation

        public string GenerateTypeName(Type type)
        {
            var typeName = type.Name;
            if (type.IsGenericType)
            {
                var genericType = type.GetGenericTypeDefinition();
                // The arity suffix is cut from the generic name and the argument names are added
                // inside angle brackets, comma separated: List`1 of Int32 becomes "List<Int32>",
                // Dictionary`2 of String and Int32 "Dictionary<String, Int32>".
                typeName = genericType.Name.Remove(genericType.Name.IndexOf('`'));

                var parameters = type.GetGenericArguments();
                typeName += "<";
                foreach (var parameter in parameters)
                {
                    // Whether an argument is the first is decided by the text ending in "<".
                    // Arguments go through GenerateTypeName themselves, so nested generics expand,
                    // for example List<Dictionary<String, Int32>>.
                    typeName += (typeName.EndsWith("<") ? "" : ", ") + GenerateTypeName(parameter);
                }
                typeName += ">";
            }

            return typeName;
        }

        /// <summary>
        /// Emits C# source for a class whose Register method passes one Instantiator per
        /// non-abstract type in _typesMap to the factory. The output therefore reflects whatever
        /// the last Serialize, ConvertToJson or Deserialize put in the map. Abstract types are
        /// skipped because they cannot be constructed.
        /// </summary>
        public String GenerateTypeRegistrationCode()
        {
            string types = "";

            foreach (KeyValuePair<string, TypeIndexer> p in _typesMap)
            {
                var indexer = p.Value;
                if (indexer.Type.IsAbstract)
                {
                    continue;
                }

                var fullTypeName = GenerateTypeName(indexer.Type);
                // Types with no parameterless constructor, such as string and arrays, are made by
                // the serializer itself, so their constructor returns null.
                var constructor = indexer.Type.IsValueType || indexer.Type.GetConstructor(Type.EmptyTypes) != null ? "new " + fullTypeName + "()" : "null";

                // Each entry ends with a comma and a line break, which is valid in a C# array
                // initializer even after the last item.
                types +=
                    "                    new Instantiator(\"" + fullTypeName + "\", typeof(" + fullTypeName + "), () => " + constructor + "),\n";
            }

            var result =
                "namespace Branonia.Framework.Objects\r\n" +
                "{\r\n" +
                "    public class TypesRegistrator\r\n" +
                "    {\r\n" +
                "        public static void Register()\r\n" +
                "        {\r\n" +
                "            Branonia.Framework.Engine.Serialization.BranoniaSerializer.Instance.Factory.RegisterTypes(\r\n" +
                "                new []\r\n" +
                "                {\r\n" +
                types + "\r\n" +
                "                });\r\n" +
                "        }\r\n" +
                "    }\r\n" +
                "}";

            return result;
        }

        #endregion

        /// <summary>
        /// Stream layout: the type count, then for each type its index, name, IsArray, IsValueType,
        /// HasId flags and its property and field lists as (name, type index) pairs. Next come the
        /// object count and an (type index, object index, Id) triple per identified object. Then
        /// each identified object's body, prefixed by its index, and last the root written by
        /// WriteSubObject. The returned source wraps the object map built during the walk.
        /// </summary>
        public IObjectsSource Serialize(object o, Stream stream)
        {
            // Clearing the map restarts type indexes at 0, because FillTypesMap uses the map's
            // count as the next index.
            _typesMap.Clear();
            var objectMap = new Dictionary<string, ObjectIndexer>();
            FillObjectsMap(o, objectMap);

            using (IBranoniaWriter writer = ConstructWriter(stream))
            {
                writer.Write((ulong) _typesMap.Count);
                foreach (var pair in _typesMap)
                {
                    long startPosition = writer.Position;
                    writer.Write(pair.Value.Index);
                    writer.Write(pair.Key);
                    writer.Write(pair.Value.IsArray);
                    writer.Write(pair.Value.IsValueType);
                    writer.Write(pair.Value.TypeInfo.HasId);

                    writer.Write((ulong) pair.Value.TypeInfo.Properties.Length);
                    PropertyInfo[] properties = pair.Value.TypeInfo.Properties;
                    foreach (PropertyInfo p in properties)
                    {
                        writer.Write(p.Name);
                        // FillTypesMap registered the declared type of every member it kept, using
                        // the same filtered lists, so this lookup finds an entry. A missing type
                        // would throw KeyNotFoundException.
                        TypeIndexer indexer = _typesMap[GetTypeName(p.PropertyType)];
                        writer.Write(indexer.Index);
                    }

                    FieldInfo[] fields = pair.Value.TypeInfo.Fields;
                    writer.Write((ulong) fields.Length);
                    foreach (FieldInfo p in fields)
                    {
                        string typeName = GetTypeName(p.FieldType);
                        writer.Write(p.Name);
                        TypeIndexer indexer = _typesMap[typeName];
                        writer.Write(indexer.Index);
                    }

                    pair.Value.HeaderSize = writer.Position - startPosition;
                }

                // The object table comes before any body so that the reader can create every
                // identified object first. References read later can then point at objects whose
                // bodies have not been read yet.
                writer.Write((ulong) objectMap.Count);
                foreach (KeyValuePair<string, ObjectIndexer> pair in objectMap)
                {
                    TypeIndexer indexer = _typesMap[GetTypeName(pair.Value.Value.GetType())];
                    writer.Write(indexer.Index);
                    writer.Write(pair.Value.Index);
                    writer.Write(pair.Key);
                }

                // This is the only place an identified object's members are written. Everywhere
                // else, WriteSubObject writes just its index, which keeps shared references as one
                // instance and stops cycles.
                foreach (KeyValuePair<string, ObjectIndexer> pair in objectMap)
                {
                    long startPosition = writer.Position;
                    writer.Write(pair.Value.Index);
                    WriteProperties(pair.Value.Value, writer, objectMap);
                    pair.Value.Size = writer.Position - startPosition;
                }

                //write root object
                WriteSubObject(o, writer, objectMap);

                var sorted = new SortedList<long, List<object>>();
                foreach (var pair in objectMap)
                {
                    long size = -pair.Value.Size;
                    if (!sorted.ContainsKey(size))
                    {
                        sorted.Add(size, new List<object>());
                    }

                    sorted[size].Add(pair.Value.Value);
                }

                return new ObjectsSource(objectMap);
            }
        }

        /// <summary>
        /// Looks up a public string member named Id. A property is used only when it can be both
        /// read and written; otherwise a field is tried. Returns null when neither exists.
        /// </summary>
        public static string GetId(object value)
        {
            PropertyInfo idProperty = value.GetType().GetProperties().FirstOrDefault(p => p.Name == "Id" && p.PropertyType == typeof(string));
            if (idProperty != null && idProperty.CanRead && idProperty.CanWrite)
            {
                return idProperty.GetValue(value) as string;
            }

            FieldInfo idField = value.GetType().GetFields().FirstOrDefault(p => p.Name == "Id" && p.FieldType == typeof(string));
            if (idField != null)
            {
                return idField.GetValue(value) as string;
            }
            return null;
        }

        /// <summary>
        /// Uses the same lookup as GetId. When the type has no such member, nothing is changed.
        /// </summary>
        public static void SetId(object value, string id)
        {
            PropertyInfo idProperty = value.GetType().GetProperties().FirstOrDefault(p => p.Name == "Id" && p.PropertyType == typeof(string));
            if (idProperty != null && idProperty.CanRead && idProperty.CanWrite)
            {
                idProperty.SetValue(value, id);
                return;
            }

            FieldInfo idField = value.GetType().GetFields().FirstOrDefault(p => p.Name == "Id" && p.FieldType == typeof(string));
            if (idField != null)
            {
                idField.SetValue(value, id);
            }
        }

        #region deserialization

        /// <summary>
        /// Mirrors Serialize step by step. Stored types are matched to local types by name, and
        /// stored members are matched to current members by name and type, so a member that is gone
        /// or has changed type is read and dropped. When generateNewIds is set, string members
        /// named Id are left as the factory created them.
        /// </summary>
        public object Deserialize(Stream stream, bool generateNewIds = false)
        {
            var objectMap = new Dictionary<string, ObjectIndexer>();
            var readTypeMaps = new Dictionary<string, TypeIndexer>();

            using (IBranoniaReader reader = ConstructReader(stream))
            {
                ulong typesCount = reader.ReadUInt64();
                // Slots are filled by position in the table. Every index read later from the
                // stream (member types, object types, ReadSubObject) is used as a position in this
                // array, so the written Index of each entry must equal its position.
                var readTypes = new TypeIndexer[typesCount];

                for (ulong i = 0; i < typesCount; i++)
                {
                    ulong typeIndex = reader.ReadUInt64();
                    string name = reader.ReadString();
                    bool isArray = reader.ReadBoolean();
                    bool isValueType = reader.ReadBoolean();
                    bool hasId = reader.ReadBoolean();

                    ulong propertiesCount = reader.ReadUInt64();
                    var properties = new LocalPropertyInfo[propertiesCount];
                    for (ulong j = 0; j < propertiesCount; j++)
                    {
                        string propertyName = reader.ReadString();
                        ulong propertyType = reader.ReadUInt64();
                        properties[j] = new LocalPropertyInfo()
                        {
                            Name = propertyName,
                            TypeIndex = propertyType
                        };
                    }

                    ulong fieldsCount = reader.ReadUInt64();
                    var fields = new LocalFieldInfo[fieldsCount];
                    for (ulong j = 0; j < fieldsCount; j++)
                    {
                        string fieldName = reader.ReadString();
                        ulong fieldType = reader.ReadUInt64();
                        fields[j] = new LocalFieldInfo()
                        {
                            Name = fieldName,
                            TypeIndex = fieldType
                        };
                    }

                    Type type = GetTypeValue(name);
                    if (type == null)
                    {
                        // A type name the factory does not know gets a slot with no Type that keeps
                        // the members read for it. Members and objects of that type are then read
                        // past and dropped, so the stream stays aligned.
                        readTypes[i] = new TypeIndexer(typeof(object), typeIndex, new TypeInfo(properties, new PropertyInfo[0], fields, new FieldInfo[0]) {HasId = hasId})
                        {
                            Type = null,
                            IsArray = isArray,
                            IsValueType = isValueType
                        };
                        continue;
                    }

                    // This adds the local type and its member types to _typesMap. Deserialize does
                    // not clear the map, so entries build up across calls on the same instance.
                    FillTypesMap(type);
                    // TypeInfo holds two member lists: the stored members in stream order and the
                    // current filtered members of the local type. The second pass links each
                    // stored member to a current one.
                    var typeNode = new TypeIndexer(type, typeIndex, new TypeInfo(properties, FilterProperties(type.GetProperties()), fields, FilterFields(type.GetFields())) {HasId = hasId})
                    {
                        IsArray = isArray,
                        IsValueType = isValueType
                    };
                    // A type name that appears twice in the table makes Add throw
                    // ArgumentException.
                    readTypeMaps.Add(name, typeNode);

                    readTypes[i] = typeNode;
                }
                // A separate pass is needed because a member's type index may refer to a table
                // entry that comes later in the stream. For example, a stored Int32 member Count
                // that is now Int64 finds no match, so Property stays null and its value is
                // discarded.
                for (ulong i = 0; i < typesCount; i++)
                {
                    TypeIndexer typeNode = readTypes[i];
                    if (typeNode == null)
                    {
                        continue;
                    }

                    foreach (LocalPropertyInfo t in typeNode.TypeInfo.LocalProperties)
                    {
                        TypeIndexer typeIndexer = readTypes[t.TypeIndex];
                        if (typeIndexer == null)
                        {
                            continue;
                        }

                        // For a member whose stored type is unknown locally, PropertyType is null,
                        // so no current member matches and the value is read and dropped.
                        t.PropertyType = typeIndexer.Type;

                        t.Property = typeNode.TypeInfo.Properties.FirstOrDefault(p => p.Name == t.Name && p.PropertyType == t.PropertyType);
                    }

                    foreach (LocalFieldInfo t in typeNode.TypeInfo.LocalFields)
                    {
                        TypeIndexer typeIndexer = readTypes[t.TypeIndex];
                        if (typeIndexer == null)
                        {
                            continue;
                        }

                        t.PropertyType = typeIndexer.Type;

                        t.Property = typeNode.TypeInfo.Fields.FirstOrDefault(p => p.Name == t.Name && p.FieldType == t.PropertyType);
                    }
                }
                // All identified objects are created here, before any body is read, so references
                // by index can point forward. Objects of unknown types keep a slot holding a null
                // value.
                ulong objectsCount = reader.ReadUInt64();
                var readObjects = new ObjectIndexer[objectsCount];
                for (ulong i = 0; i < objectsCount; i++)
                {
                    ulong typeIndex = reader.ReadUInt64();
                    ulong index = reader.ReadUInt64();
                    string id = reader.ReadString();

                    TypeIndexer typeNode = readTypes[typeIndex];
                    if (typeNode == null)
                    {
                        continue;
                    }
                    object obj = typeNode.Type == null ? null : Factory.Instantiate(typeNode.Type);
                    readObjects[i] = new ObjectIndexer(obj, index) { TypeIndex = typeIndex };
                    // A repeated Id in the object table makes Add throw ArgumentException.
                    objectMap.Add(id, readObjects[i]);
                }

                // Each body begins with an object index, which selects both the instance to fill
                // and, through its TypeIndex, the member list to read.
                for (ulong i = 0; i < objectsCount; i++)
                {
                    ulong index = reader.ReadUInt64();

                    ReadObjectProperties(readObjects[index].Value, reader, readTypes, readObjects, readTypes[readObjects[index].TypeIndex], generateNewIds);
                }

                // The root is read last. If it carries an Id, it resolves to the instance already
                // filled from the object table.
                object result = ReadSubObject(reader, readTypes, readObjects, generateNewIds);

                return result;
            }
        }

        #endregion


        /// <summary>
        /// Returns the runtime type's members filtered exactly as serialization filters them, so
        /// callers see the same member set that is written.
        /// </summary>
        public static PropertyInfo[] GetProperties(object o)
        {
            return FilterProperties(o.GetType().GetProperties());
        }

        public static FieldInfo[] GetFields(object o)
        {
            return FilterFields(o.GetType().GetFields());
        }

        public static PropertyInfo[] FilterProperties(PropertyInfo[] properties)
        {
            return
                properties.Where(
                    p =>
                    {
                        var branoniaPropertyIgnore = p.GetCustomAttribute<BranoniaPropertyIgnoreAttribute>();
                        if (branoniaPropertyIgnore != null)
                            return false;

                        // A member is kept only if it is a readable and writable non-indexed
                        // property whose type is not an interface or a delegate, and it has no
                        // BranoniaPropertyIgnore. The serializer and the deserializer must filter the
                        // same way, or the stream goes out of step.
                        return p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.PropertyType.IsInterface && !p.PropertyType.IsSubclassOf(typeof (MulticastDelegate));
                    }).ToArray();
        }

        /// <summary>
        /// Keeps public instance fields whose type is neither an interface nor a delegate. Unlike
        /// FilterProperties, it does not check BranoniaPropertyIgnore.
        /// </summary>
        public static FieldInfo[] FilterFields(FieldInfo[] properties)
        {
            return
                properties.Where(
                    p =>
                    {
                        return p.IsPublic && !p.IsStatic && !p.FieldType.IsInterface &&
                               !p.FieldType.IsSubclassOf(typeof (MulticastDelegate));
                    }).ToArray();
        }

        #region types map

        /// <summary>
        /// Gives each newly seen type the next index, equal to the current count, and then recurses
        /// depth-first into its member types. A type is added before its members are visited, so a
        /// self-referencing type stops. For example, class Node with a Node Next and a string Name
        /// gets Node 0 and String 1.
        /// </summary>
        private void FillTypesMap(Type type)
        {
            // Delegates and interfaces are never registered, so WriteSubObject and Serialize rely
            // on such members having been filtered out by FilterProperties and FilterFields.
            if (_typesMap.ContainsKey(GetTypeName(type)))
            {
                return;
            }
            if (type.IsSubclassOf(typeof (MulticastDelegate)))
            {
                return;
            }
            if (type.IsInterface)
            {
                return;
            }

            PropertyInfo[] properties = FilterProperties(type.GetProperties());
            FieldInfo[] fields = FilterFields(type.GetFields());

            _typesMap.Add(GetTypeName(type), new TypeIndexer(type, (ulong) _typesMap.Count, new TypeInfo(properties, fields, type.IsValueType)));

            foreach (PropertyInfo prop in properties)
            {
                FillTypesMap(prop.PropertyType);
            }

            foreach (FieldInfo prop in fields)
            {
                FillTypesMap(prop.FieldType);
            }
        }

        #endregion

        /// <summary>
        /// Keyed by GetTypeName. Serialize and ConvertToJson clear it, Deserialize and FillTypesMap
        /// add to it, and GenerateTypeRegistrationCode reads it, so its contents depend on the last
        /// of those calls.
        /// </summary>
        private readonly Dictionary<string, TypeIndexer> _typesMap = new Dictionary<string, TypeIndexer>();

        private ulong _unnamedObjectsCounter = 1;

        private string GenerateId()
        {
            // A new Guid, as the model gives its objects, so it can't repeat an Id that an earlier
            // run generated.
            string result = string.Format("{0}", Guid.NewGuid());
            _unnamedObjectsCounter++;
            return result;
        }

        /// <summary>
        /// Collects, keyed by Id, each reachable object that has a string Id property or field, and
        /// numbers them in the order they are first met. Objects without an Id are not added, but
        /// their members are still walked. Arrays are checked before IList because arrays also
        /// implement IList.
        /// </summary>
        private void FillObjectsMap(object o, Dictionary<string, ObjectIndexer> objectsMap)
        {
            if (o == null)
            {
                return;
            }
            Type type = o.GetType();
            FillTypesMap(type);

            if (type.IsArray)
            {
                // Every element is visited, so the element types of value-type arrays are in the
                // type map too.
                var objects = o as Array;
                if (objects != null)
                    foreach (object t in objects)
                        FillObjectsMap(t, objectsMap);
            }
            else if (o is IList)
            {
                var objects = o as IList;
                foreach (object t in objects)
                {
                    FillObjectsMap(t, objectsMap);
                }
            }
            else if (o is IDictionary)
            {
                var dictionary = o as IDictionary;
                ICollection keys = dictionary.Keys;
                foreach (object key in keys)
                {
                    FillObjectsMap(key, objectsMap);

                    object objOfKey = dictionary[key];
                    FillObjectsMap(objOfKey, objectsMap);
                }
            }
            else if (!type.IsValueType)
            {
                TypeInfo info = _typesMap[GetTypeName(type)].TypeInfo;

                if (info.Id != null)
                {
                    string id = (string) info.Id.GetValue(o);
                    // An empty Id is replaced by a generated one and written back into the live
                    // object, so serializing mutates the caller's graph.
                    if (string.IsNullOrEmpty(id))
                    {
                        id = GenerateId();
                        info.Id.SetValue(o, id);
                    }
                    // An Id already in the map ends the visit before its members are walked, which
                    // stops cycles. Two different objects with the same Id keep only the first,
                    // and the second is later written as a reference to it.
                    if (objectsMap.ContainsKey(id))
                    {
                        return;
                    }
                    objectsMap.Add(id, new ObjectIndexer(o, (ulong) objectsMap.Count));
                }
                else if (info.IdField != null)
                {
                    string id = (string) info.IdField.GetValue(o);
                    if (string.IsNullOrEmpty(id))
                    {
                        id = GenerateId();
                        info.IdField.SetValue(o, id);
                    }
                    if (objectsMap.ContainsKey(id))
                    {
                        return;
                    }
                    objectsMap.Add(id, new ObjectIndexer(o, (ulong) objectsMap.Count));
                }

                foreach (PropertyInfo propertyNode in info.Properties)
                {
                    object propertyObj = propertyNode.GetValue(o);
                    FillObjectsMap(propertyObj, objectsMap);
                }

                foreach (FieldInfo propertyNode in info.Fields)
                {
                    object propertyObj = propertyNode.GetValue(o);
                    FillObjectsMap(propertyObj, objectsMap);
                }
            }
        }

        #region serialization

        /// <summary>
        /// Non-enum value types are copied byte for byte in their marshalled layout, with the size
        /// taken from Marshal.SizeOf. For example, an int 5 gives 05 00 00 00 on a little-endian
        /// machine, and a bool marshals to four bytes.
        /// </summary>
        private static byte[] StructToBytes(object value)
        {
            Type type = value.GetType();
            if (type.IsEnum)
            {
                // An enum from 0 to 255 becomes a single byte; any other value takes eight.
                // BytesToStruct tells the two apart by the length.
                long number = Convert.ToInt64(value);
                // For example, 7 gives one byte, while 300 or -1 give eight bytes from
                // BitConverter.
                return number >= 0 && number <= 255 ? new[] {(byte) number} : BitConverter.GetBytes(number);
            }

            int length = Marshal.SizeOf(value);

            var bytes = new byte[length];

            // The buffer is pinned so its address stays fixed while StructureToPtr writes into it,
            // and it is released right after.
            GCHandle gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(value, gch.AddrOfPinnedObject(), false);
            gch.Free();

            return bytes;
        }

        /// <summary>
        /// Reverses StructToBytes. For non-enum types the bytes are decoded only when their length
        /// equals the current marshalled size; otherwise the factory's fresh instance is returned.
        /// A struct whose layout has changed size therefore comes back as a new instance rather
        /// than misread data.
        /// </summary>
        private static object BytesToStruct(byte[] buffer, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, buffer.Length == 1 ? buffer[0] : BitConverter.ToInt64(buffer, 0));
            }

            IntPtr handle = Marshal.AllocHGlobal(buffer.Length);

            Marshal.Copy(buffer, 0, handle, buffer.Length);

            object obj = Instance.Factory.Instantiate(type);

            if (Marshal.SizeOf(obj) == buffer.Length)
            {
                obj = Marshal.PtrToStructure(handle, type);
            }

            Marshal.FreeHGlobal(handle);

            return obj;
        }

        /// <summary>
        /// Writes no type name for value itself, only each member's value in filter order.
        /// ReadObjectPropertiesLite walks the same filtered lists, so both sides must see the same
        /// member set.
        /// </summary>
        private void WritePropertiesLite(object value, IBranoniaWriter writer, Dictionary<string, object> objects)
        {
            Type type = value.GetType();

            PropertyInfo[] properties = FilterProperties(type.GetProperties());
            foreach (PropertyInfo info in properties)
            {
                WriteSubObjectLite(info.GetValue(value), writer, objects);
            }

            FieldInfo[] fields = FilterFields(type.GetFields());
            foreach (FieldInfo info in fields)
            {
                WriteSubObjectLite(info.GetValue(value), writer, objects);
            }
        }

        /// <summary>
        /// Member lists come from the TypeInfo in _typesMap, the same lists Serialize wrote into
        /// the type table, so the reader's stored member order matches the body.
        /// </summary>
        private void WriteProperties(object value, IBranoniaWriter writer, Dictionary<string, ObjectIndexer> objectMap)
        {
            Type type = value.GetType();
            TypeInfo info = _typesMap[GetTypeName(type)].TypeInfo;
            foreach (PropertyInfo propertyInfo in info.Properties)
            {
                WriteSubObject(propertyInfo.GetValue(value), writer, objectMap);
            }

            foreach (FieldInfo fieldInfo in info.Fields)
            {
                WriteSubObject(fieldInfo.GetValue(value), writer, objectMap);
            }
        }

        /// <summary>
        /// Lite counterpart of WriteSubObject. Each value starts with its type name, or an empty
        /// string for null and delegates. Reference types that have a string Id are written as that
        /// Id and collected into objs; all others are written inline.
        /// </summary>
        private void WriteSubObjectLite(object value, IBranoniaWriter writer, Dictionary<string, object> objs)
        {
            if (value == null)
            {
                writer.Write(String.Empty);
                return;
            }

            Type type = value.GetType();

            if (type.IsSubclassOf(typeof (MulticastDelegate)))
            {
                writer.Write(String.Empty);
                return;
            }

            // The reader turns this name back into a type with GetTypeValue, so the name has to
            // resolve through registrations or the factory on the reading side too.
            writer.Write(GetTypeName(type));

            if (type.IsArray)
            {
                var objects = value as Array;
                if (objects != null)
                {
                    writer.Write((ulong) objects.Length);
                    foreach (object v in objects)
                        WriteSubObjectLite(v, writer, objs);
                }
                else
                    writer.Write((ulong) 0);
            }
            else if (value is IList)
            {
                var objects = value as IList;
                writer.Write((ulong) objects.Count);
                foreach (object v in objects)
                {
                    WriteSubObjectLite(v, writer, objs);
                }
            }
            else if (value is IDictionary)
            {
                var dictionary = value as IDictionary;
                writer.Write((ulong) dictionary.Count);
                ICollection keys = dictionary.Keys;
                foreach (object key in keys)
                {
                    WriteSubObjectLite(key, writer, objs);
                    object objOfKey = dictionary[key];
                    WriteSubObjectLite(objOfKey, writer, objs);
                }
            }
            else if (type == typeof (string))
            {
                writer.Write((string) value);
            }
            else if (type.IsValueType)
            {
                byte[] buffer = StructToBytes(value);
                // Value types are written as an int length followed by the raw bytes, so the
                // reader knows how many bytes to take before calling BytesToStruct.
                writer.Write(buffer.Length);
                writer.Write(buffer, 0, buffer.Length);
            }
            else
            {
                PropertyInfo[] properties = FilterProperties(type.GetProperties());
                FieldInfo[] fields = FilterFields(type.GetFields());

                PropertyInfo idProperty = properties.FirstOrDefault(p => p.Name == "Id" && p.PropertyType == typeof(string));
                if (idProperty == null)
                {
                    FieldInfo idField = fields.FirstOrDefault(p => p.Name == "Id" && p.FieldType == typeof(string));
                    if (idField == null)
                    {
                        WritePropertiesLite(value, writer, objs);
                    }
                    else
                    {
                        string id = (string)idField.GetValue(value);
                        // A null Id makes ContainsKey throw ArgumentNullException. For duplicate
                        // Ids, the first object stored is the one kept in objs.
                        if (!objs.ContainsKey(id))
                        {
                            objs.Add(id, value);
                        }
                        writer.Write(id);
                    }
                }
                else
                {
                    string id = (string)idProperty.GetValue(value);
                    if (!objs.ContainsKey(id))
                    {
                        objs.Add(id, value);
                    }
                    writer.Write(id);
                }
            }
        }

        /// <summary>
        /// Full-format value writer. It writes the type table index instead of a name, with
        /// UInt64.MaxValue standing for null and for delegates, and then the payload for that kind
        /// of value. Identified objects are written only as their index in the object table.
        /// </summary>
        private void WriteSubObject(object value, IBranoniaWriter writer, Dictionary<string, ObjectIndexer> objectMap)
        {
            if (value == null)
            {
                // This sentinel cannot collide with a real type index, because indexes come from
                // the count of the type map.
                writer.Write(UInt64.MaxValue);
                return;
            }

            Type type = value.GetType();

            if (type.IsSubclassOf(typeof (MulticastDelegate)))
            {
                writer.Write(UInt64.MaxValue);
                return;
            }

            TypeIndexer indexer = _typesMap[GetTypeName(type)];

            writer.Write(indexer.Index);

            if (type.IsArray)
            {
                var objects = value as Array;
                if (objects != null)
                {
                    writer.Write((ulong) objects.Length);
                    foreach (object v in objects)
                        WriteSubObject(v, writer, objectMap);
                }
                else
                    writer.Write((ulong) 0);
            }
            else if (value is IList)
            {
                var objects = value as IList;
                writer.Write((ulong) objects.Count);
                foreach (object v in objects)
                {
                    WriteSubObject(v, writer, objectMap);
                }
            }
            else if (value is IDictionary)
            {
                var dictionary = value as IDictionary;
                writer.Write((ulong) dictionary.Count);
                ICollection keys = dictionary.Keys;
                foreach (object key in keys)
                {
                    WriteSubObject(key, writer, objectMap);

                    object objOfKey = dictionary[key];
                    WriteSubObject(objOfKey, writer, objectMap);
                }
            }
            else if (type == typeof (string))
            {
                writer.Write((string) value);
            }
            else if (type.IsValueType)
            {
                byte[] buffer = StructToBytes(value);
                writer.Write(buffer.Length);
                writer.Write(buffer, 0, buffer.Length);
            }
            else
            {
                //write identify
                if (indexer.TypeInfo.HasId)
                {
                    // The object must have been collected by FillObjectsMap under this Id;
                    // otherwise the lookup throws KeyNotFoundException.
                    writer.Write(indexer.TypeInfo.Id != null
                        ? objectMap[(string) indexer.TypeInfo.Id.GetValue(value)].Index
                        : objectMap[(string) indexer.TypeInfo.IdField.GetValue(value)].Index);
                }
                else
                {
                    WriteProperties(value, writer, objectMap);
                }
            }
        }

        #endregion

        #region deserialization

        /// <summary>
        /// Reads one value per filtered member, in the same order WritePropertiesLite used. With
        /// newIds set, a member named Id still has its value read, keeping the stream aligned, but
        /// the value is not assigned.
        /// </summary>
        private void ReadObjectPropertiesLite(object o, IBranoniaReader reader, IObjectsSource objectsSource, bool newIds = false)
        {
            PropertyInfo[] properties = FilterProperties(o.GetType().GetProperties());
            foreach (PropertyInfo info in properties)
            {
                object obj = ReadSubObjectLite(reader, objectsSource);
                //HACK
                if (info.Name != "Id" || !newIds)
                {
                    info.SetValue(o, obj);
                }
            }

            FieldInfo[] fields = FilterFields(o.GetType().GetFields());
            foreach (FieldInfo info in fields)
            {
                object obj = ReadSubObjectLite(reader, objectsSource);
                //HACK
                if (info.Name != "Id" || !newIds)
                {
                    info.SetValue(o, obj);
                }
            }
        }

        private void ReadObjectProperties(object o, IBranoniaReader reader, TypeIndexer[] types, ObjectIndexer[] objects, TypeIndexer typeIndexer, bool generateNewIds)
        {
            // Values are read in the member order stored in the stream, not the current class
            // order. Every recorded member must be consumed, even when it can no longer be
            // assigned or there is no object to assign it to.
            foreach (LocalPropertyInfo info in typeIndexer.TypeInfo.LocalProperties)
            {
                object obj = ReadSubObject(reader, types, objects, generateNewIds);
                if (o != null && info.Property != null)
                {
                    //HACK
                    if (!generateNewIds || (info.Name != "Id" || info.PropertyType != typeof(String)))
                    {
                        info.Property.SetValue(o, obj);
                    }
                }
            }

            foreach (LocalFieldInfo info in typeIndexer.TypeInfo.LocalFields)
            {
                object obj = ReadSubObject(reader, types, objects, generateNewIds);
                if (o != null && info.Property != null)
                {
                    //HACK
                    if (!generateNewIds || (info.Name != "Id" || info.PropertyType != typeof(String)))
                    {
                        info.Property.SetValue(o, obj);
                    }
                }
            }
        }

        /// <summary>
        /// Value kinds are decided as follows: IsArray and IsValueType come from stored flags, list
        /// and dictionary from the local type's interfaces, and then string, Id reference or inline
        /// object. For an unknown local type, the interface list is empty, so the list and
        /// dictionary branches are not taken.
        /// </summary>
        private object ReadSubObject(IBranoniaReader reader, TypeIndexer[] types, ObjectIndexer[] objects, bool generateNewIds)
        {
            ulong typeIndex = reader.ReadUInt64();

            if (typeIndex == UInt64.MaxValue)
            {
                return null;
            }

            TypeIndexer indexer = types[typeIndex];
            if (indexer.IsArray)
            {
                ulong length = reader.ReadUInt64();

                // The array length is read as ulong but cast to int for construction. Elements are
                // stored only when the array could be made, and the children are read either way
                // to keep the stream aligned.
                object obj = indexer.Type == null ? null : Activator.CreateInstance(indexer.Type, new object[] {( int) length});
                var array = obj as Array;

                for (ulong i = 0; i < length; i++)
                {
                    object child = ReadSubObject(reader, types, objects, generateNewIds);
                    if (array != null)
                        array.SetValue(child, (long) i);
                }

                return array;
            }

            {
                Type[] interfaces = indexer.Type == null ? new Type[0] : indexer.Type.GetInterfaces();

                // The check uses the local type's interfaces, not a stored flag, so a type that is
                // a list when written must still be one when read.
                if (interfaces.Contains(typeof (IList)))
                {
                    ulong length = reader.ReadUInt64();

                    object obj = Factory.Instantiate(indexer.Type);
                    var list = obj as IList;

                    for (ulong i = 0; i < length; i++)
                    {
                        object child = ReadSubObject(reader, types, objects, generateNewIds);
                        if (list != null)
                            list.Add(child);
                    }

                    return list;
                }
                if (interfaces.Contains(typeof (IDictionary)))
                {
                    ulong length = reader.ReadUInt64();

                    object obj = Factory.Instantiate(indexer.Type);
                    var list = obj as IDictionary;

                    for (ulong i = 0; i < length; i++)
                    {
                        object key = ReadSubObject(reader, types, objects, generateNewIds);
                        object value = ReadSubObject(reader, types, objects, generateNewIds);
                        if (list != null)
                        {
                            // A repeated key overwrites the earlier value, whereas the lite reader
                            // uses Add, which throws on a repeated key.
                            if (list.Contains(key))
                            {
                                list[key] = value;
                            }
                            else
                            {
                                list.Add(key, value);
                            }
                        }
                    }

                    return list;
                }
            }

            if (indexer.Type == typeof (string))
            {
                return reader.ReadString();
            }

            if (indexer.IsValueType)
            {
                int length = reader.ReadInt32();
                byte[] buffer = reader.ReadBytes(length);

                // The type table may call a type a value type while the local type is unknown or
                // not one. In that case the bytes are consumed and null is returned.
                if (indexer.Type == null || !indexer.Type.IsValueType)
                {
                    return null;
                }

                return BytesToStruct(buffer, indexer.Type);
            }

            // This returns the instance created from the object table. Its body may be filled
            // later in the same Deserialize call, and because the reference is to the same object,
            // those values appear on it then.
            if (indexer.TypeInfo.HasId)
            {
                ulong index = reader.ReadUInt64();
                return objects[index].Value;
            }

            // For an unknown type the instance is null, but its stored members are still read, so
            // the stream stays aligned.
            object instance = indexer.Type == null ? null : Factory.Instantiate(indexer.Type);

            ReadObjectProperties(instance, reader, types, objects, indexer, generateNewIds);

            return instance;
        }

        /// <summary>
        /// Reads what WriteSubObjectLite wrote. An empty name means null. Otherwise the type is
        /// resolved by name and the value is rebuilt by kind. Objects that have a string Id are not
        /// rebuilt; they are fetched from objectsSource by that Id.
        /// </summary>
        private object ReadSubObjectLite(IBranoniaReader reader, IObjectsSource objectsSource)
        {
            string name = reader.ReadString();

            if (name == string.Empty)
            {
                return null;
            }

            Type type = GetTypeValue(name);
            if (type.IsArray)
            {
                ulong length = reader.ReadUInt64();

                object obj = Activator.CreateInstance(type, new object[] { (int) length });
                var objects = obj as Array;

                for (ulong i = 0; i < length; i++)
                {
                    object child = ReadSubObjectLite(reader, objectsSource);
                    if (objects != null)
                        objects.SetValue(child, (long) i);
                }

                return objects;
            }

            {
                Type[] interfaces = type.GetInterfaces();

                if (interfaces.Contains(typeof (IList)))
                {
                    ulong length = reader.ReadUInt64();

                    object obj = ObjectsFactory.Instance.Instantiate(type);
                    var list = obj as IList;

                    for (ulong i = 0; i < length; i++)
                    {
                        object child = ReadSubObjectLite(reader, objectsSource);
                        if (list != null)
                            list.Add(child);
                    }

                    return list;
                }
                if (interfaces.Contains(typeof (IDictionary)))
                {
                    ulong length = reader.ReadUInt64();

                    object obj = ObjectsFactory.Instance.Instantiate(type);
                    var list = obj as IDictionary;

                    for (ulong i = 0; i < length; i++)
                    {
                        object key = ReadSubObjectLite(reader, objectsSource);
                        object value = ReadSubObjectLite(reader, objectsSource);
                        // Dictionary keys are added with Add, so a repeated key in the stream
                        // throws ArgumentException.
                        if (list != null)
                            list.Add(key, value);
                    }

                    return list;
                }
            }

            if (type == typeof (string))
            {
                return reader.ReadString();
            }

            if (type.IsValueType)
            {
                int length = reader.ReadInt32();
                byte[] buffer = reader.ReadBytes(length);

                return BytesToStruct(buffer, type);
            }

            PropertyInfo[] properties = FilterProperties(type.GetProperties());
            FieldInfo[] fields = FilterFields(type.GetFields());

            PropertyInfo idProperty = properties.FirstOrDefault(p => p.Name == "Id" && p.PropertyType == typeof(string));
            if (idProperty == null)
            {
                FieldInfo idField = fields.FirstOrDefault(p => p.Name == "Id" && p.FieldType == typeof(string));
                if (idField == null)
                {
                    object instance = Factory.Instantiate(type);
                    ReadObjectPropertiesLite(instance, reader, objectsSource);
                    return instance;
                }
                else
                {
                    // What comes back for an Id that the source does not hold depends on the
                    // source's GetValue.
                    string id = reader.ReadString();
                    return objectsSource.GetValue(id);
                }
            }
            else
            {
                string id = reader.ReadString();
                return objectsSource.GetValue(id);
            }
        }

        #endregion
    }
}
