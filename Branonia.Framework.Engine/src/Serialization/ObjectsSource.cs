/*
 * Answers id lookups from a dictionary of object indexers, returning the wrapped Value.
 */
using System.Collections.Generic;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Serialization;

namespace Branonia.Framework.Engine.Serialization
{
    class ObjectsSource : IObjectsSource
    {
        private readonly Dictionary<string, ObjectIndexer> _objects;


        public ObjectsSource(Dictionary<string, ObjectIndexer> objects)
        {
            _objects = objects;
        }

        public object GetValue(string id)
        {
            // An unknown id yields null rather than throwing; a null id throws from ContainsKey.
            if (!_objects.ContainsKey(id))
                return null;

            return _objects[id].Value;
        }
    }
}
