/*
 * Carries an event's scene, sender and named parameters, and copies them into a script as named
 * objects.
 */
using System.Collections.Generic;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects.Models.Events
{
    public class EventContext
    {
        public BasicScene Scene;
        public BasicObject Sender;
        public Dictionary<string, object> Parameters;

        /// <summary>
        /// Parameters are set first and "log", "senderName" and "sender" last, so a parameter with
        /// one of those keys is overwritten; Parameters and Sender must not be null.
        /// </summary>
        public virtual void Apply(BranoniaScript script)
        {
            foreach (KeyValuePair<string, object> i in Parameters)
            {
                script.SetObject(i.Key, i.Value);
            }
            script.SetObject("log", Log.Instance);
            script.SetObject("senderName", Sender.Name);
            script.SetObject("sender", Sender);
        }
    }
}
