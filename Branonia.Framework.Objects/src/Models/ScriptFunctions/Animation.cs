/*
 * Lets scripts control animations on scene objects. Each call finds the object by name, then the
 * named BasicAnimation component on it, and acts on that component. Play sends skeleton, frame and
 * transform animations to the matching ScriptFacade executor. It starts any other kind of
 * animation itself. Stop and SetTime always act on the component directly.
 */
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class Animation : ScriptExecutor
    {
        public Animation(ScriptFacade scriptFacade)
            : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public ScriptCommandState Play(string objectName, string animationName, bool reversed, bool loop)
        {
            VisualObject obj = ScriptFacade.GetObject(objectName);
            BasicAnimation anim = ScriptFacade.FindComponent<BasicAnimation>(obj, animationName);

            // The type checks run in this order. The matching executor gets the object and
            // animation names again, not the found instance, so it does its own lookup.
            if (anim is SkeletonAnimation)
            {
                return ScriptFacade.SkeletalAnimation.Play(objectName, animationName, reversed, loop);
            }
            if (anim is FrameAnimation)
            {
                return ScriptFacade.SpriteAnimation.Play(objectName, animationName, reversed, loop);
            }
            if (anim is TransformAnimation)
            {
                return ScriptFacade.TransformAnimation.Play(objectName, animationName, reversed, loop);
            }
            // For any other animation kind, loop is mapped to Circled and reversed to Reversed
            // before the start. The state from StartAsync goes back to the calling script.
            anim.Circled = loop;
            anim.Reversed = reversed;
            return anim.StartAsync();
        }

        [Browsable(true)]
        public void Stop(string objectName, string animationName)
        {
            var obj = ScriptFacade.GetObject(objectName);
            var anim = ScriptFacade.FindComponent<BasicAnimation>(obj, animationName);

            anim.Stop();
        }

        [Browsable(true)]
        public void SetTime(string objectName, string animationName, float time)
        {
            var obj = ScriptFacade.GetObject(objectName);
            var anim = ScriptFacade.FindComponent<BasicAnimation>(obj, animationName);

            anim.ApplyFrame(time, false);
        }
    }
}
