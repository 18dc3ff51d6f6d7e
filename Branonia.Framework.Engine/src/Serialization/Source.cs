/*
 * Answers id lookups directly from a dictionary kept by reference, so later additions to it are
 * visible; an unknown id returns null.
 */
using System.Collections.Generic;
using Branonia.Framework.Engine.Serialization;

namespace Branonia.Framework.Engine.Serialization
{
    class Source : IObjectsSource
    {
        private readonly Dictionary<string, object> _objects;


        public Source(Dictionary<string, object> objects)
        {
            _objects = objects;
        }

        public object GetValue(string id)
        {
            if (!_objects.ContainsKey(id))
                return null;

            return _objects[id];
        }
    }
}
