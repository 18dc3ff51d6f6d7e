/*
 * Holds a script tied to an object event and runs it when the event is raised. Rise returns
 * ScriptCommandState.Empty outside play mode, for a disabled visual sender, or when the script has
 * no commands. Otherwise it either steps the script to completion at once (Sync) or hands it to
 * the scene and returns the scene's state. Clone methods deep-copy by serializing to memory and
 * reading the bytes back. GetAutoComplete builds editor completion strings by reflecting over the
 * script facade objects and the log, listing only members marked browsable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Objects.Models.Abstracts;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Script;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects.Models.Events
{
    [TypeConverter(typeof(ConverterEvent))]
    [Editor(typeof(EditorEvent), typeof(UITypeEditor))]
    public class Event : IResourceLinker
    {
        [Browsable(true)]
        public ScriptMachine Script = new ScriptMachine();

        public Object Result;

        public EventHandler Compleate;

        public Event() {
        }

        public bool Sync { get; set; }

        #region Properties
        /// <summary>
        /// True under the same conditions on the script that make Rise return early.
        /// </summary>
        public bool IsEmpty => 
            Script == null 
            || Script.Commands == null 
            || Script.Commands.Childs.Count == 0;

        #endregion

        public ScriptCommandState Rise(BasicSceneObject control)
        {
            return Rise(control, new Dictionary<String, Object>());
        }

        public ScriptCommandState Rise(BasicSceneObject control, Dictionary<String, Object> parameters)
        {
            if (!control.Package.PlayMode)
                return ScriptCommandState.Empty;
            var ctrl = control as VisualObject;
            if (ctrl != null && (!ctrl.Enabled))
                return ScriptCommandState.Empty;
            if (Script == null)
                return ScriptCommandState.Empty;
            if (Script.Commands == null)
                return ScriptCommandState.Empty;
            if (Script.Commands.Childs.Count == 0)
            {
                return ScriptCommandState.Empty;
            }
            // script refers to this event's own machine, not a copy, so each raise resets its
            // Result and sets a new context on it.
            var script = Script;
            script.Result = null;
            var context = new EventContext
            {
                Scene = control.ActualScene,
                Sender = control,
                Parameters = parameters
            };
            script.SetContext(context);
            if (Sync)
            {
                // The facade's scene is set and the context applied before stepping, so the script
                // resolves names against the sender's scene.
                control.Package.ScriptFacade.ScriptScene = context.Scene;
                context.Apply(control.Package.Script);
                // DoStep is called until it returns false. The caller then gets Empty rather than
                // a trackable state because the work is already done.
                while (script.DoStep(control.Package.Script))
                {
                }
                return ScriptCommandState.Empty;
            }
            return control.ActualScene.AddScript(script, this);
        }

        public override String ToString() {
            return Script.ToString();
        }

        public IEnumerable<Resources.Resource> GetResources() {
            return new Resources.Resource[0];
        }
       
        #region Copy

        /// <summary>
        /// Copies the given argument, not this event. The second Deserialize argument is passed as
        /// true in both clone methods.
        /// </summary>
        public T Clone<T>(T source)
        {
            var serializer = BranoniaSerializer.Instance;
            var o = new System.IO.MemoryStream();
            serializer.Serialize(source, o);
            var resultStream = new System.IO.MemoryStream(o.ToArray());
            return (T)serializer.Deserialize(resultStream, true);
        }

        public virtual Event Clone()
        {
            var serializer = BranoniaSerializer.Instance;
            var o = new System.IO.MemoryStream();
            serializer.Serialize(this, o);
            var resultStream = new System.IO.MemoryStream(o.ToArray());
            // Yields null if the deserialized object is not an Event.
            return serializer.Deserialize(resultStream, true) as Event;
        }

        #endregion
        #region Properties Helper
        // Генератор авто-компит
        public virtual String[] GetAutoComplete(DataPackage package)
        {
            // Root names offered first; the calls below add dotted members under each one.
            var result = new List<string>
            {
                "sender",
                "game",
                "object",
                "sound",
                "music",
                "script",
                "spriteanimation",
                "skeletalanimation",
                "transformanimation",
                "log",
                "asyncResult",
                "senderName",
                "variable",
                "math",
                "text",
                "billing"
            };
            ProcessObject("game.", package.ScriptFacade.Game, result);
            ProcessObject("object.", package.ScriptFacade.Entity, result);
            ProcessObject("sound.", package.ScriptFacade.Sound, result);
            ProcessObject("music.", package.ScriptFacade.Music, result);
            ProcessObject("script.", package.ScriptFacade.Script, result);
            ProcessObject("spriteanimation.", package.ScriptFacade.SpriteAnimation, result);
            ProcessObject("skeletalanimation.", package.ScriptFacade.SkeletalAnimation, result);
            ProcessObject("transformanimation.", package.ScriptFacade.TransformAnimation, result);
            ProcessObject("variable.", package.ScriptFacade.Variable, result);
            ProcessObject("math.", package.ScriptFacade.ScriptMath, result);
            ProcessObject("text.", package.ScriptFacade.ScriptText, result);
            ProcessObject("billing.", package.ScriptFacade.Billing, result);
            ProcessObject("log.", Log.Instance, result);
            return result.ToArray();
        }

        /// <summary>
        /// Only readable properties and public methods that carry a BrowsableAttribute with
        /// Browsable true are listed; members without the attribute are skipped. A null object adds
        /// nothing.
        /// </summary>
        protected void ProcessObject(string prefix, Object v, List<string> container)
        {
            if (v == null)
                return;
            var properties = v.GetType().GetProperties().Where(p => p.CanRead);
            foreach (var property in properties)
            {
                var c = property.GetCustomAttributes(typeof(BrowsableAttribute), true).ToArray();
                if (c.Length == 0)
                    continue;
                var br = c.First() as BrowsableAttribute;
                if (br != null && !br.Browsable)
                    continue;
                container.Add(prefix + property.Name);
                // Reference-type properties are read through reflection and their members are
                // listed under a longer prefix, for example "game.Scene." followed by the nested
                // names.
                if (!property.PropertyType.IsValueType)
                {
                    ProcessObject(prefix + property.Name + ".", property.GetValue(v), container);
                }
            }
            var methods = v.GetType().GetMethods().Where(p => (p.IsPublic));
            foreach (var method in methods)
            {
                var c = method.GetCustomAttributes(typeof(BrowsableAttribute), true).ToArray();
                if (c.Length == 0)
                    continue;
                var br = c.First() as BrowsableAttribute;
                if (br != null && !br.Browsable)
                    continue;
                var pars = method.GetParameters();
                var parString = "";
                for (var i = 0; i < pars.Length; i++)
                {
                    var par = pars[i];
                    if (par.ParameterType == typeof(String))
                        parString += "\"" + par.Name + "\"";
                    else
                        parString += par.Name;
                    if (i != (pars.Length - 1))
                        parString += ", ";
                }
                // String parameters appear in quotes. Example: a method Play(string name, bool
                // loop) under "sound." becomes sound.Play ("name", loop) followed by a carriage
                // return.
                container.Add(prefix + method.Name + " (" + parString + ")\r");
            }
        }
        #endregion
    }
}
