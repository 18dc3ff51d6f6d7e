/*
 * Script commands for TransformAnimation components. There is no per-object current-animation
 * slot, so every call names the animation it targets, and several can be controlled independently
 * on one object. The component is found with the object's own FindComponent rather than
 * ScriptFacade.FindComponent, so a missing animation is not turned into a ScriptException here.
 */
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class TransformAnimation : ScriptExecutor
    {
        public TransformAnimation(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public ScriptCommandState Play(string objectName, string animationName, bool reversed, bool loop)
        {
            var o = ScriptFacade.GetObject(objectName);
            var a = o.FindComponent<Components.Animations.TransformAnimation>(animationName);
            a.Circled = loop;
            a.Reversed = reversed;
            // Binds the animation to the object it was found on before starting, so it moves that
            // object.
            a.Object = o;

            return a.StartAsync();
        }

        [Browsable(true)]
        public void Pause(string objectName, string animationName)
        {
            var o = ScriptFacade.GetObject(objectName);
            var a = o.FindComponent<Components.Animations.TransformAnimation>(animationName);

            a.Pause();
        }

        [Browsable(true)]
        public void Resume(string objectName, string animationName)
        {
            var o = ScriptFacade.GetObject(objectName);
            var a = o.FindComponent<Components.Animations.TransformAnimation>(animationName);

            a.Resume();
        }

        [Browsable(true)]
        public void Stop(string objectName, string animationName)
        {
            var o = ScriptFacade.GetObject(objectName);
            var a = o.FindComponent<Components.Animations.TransformAnimation>(animationName);

            a.Stop();
        }
    }
}
