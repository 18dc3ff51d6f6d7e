/*
 * Script commands for frame animations on SpriteItem objects. An object has one
 * ActualFrameAnimation slot: Play stops the previous one, records the new one and starts it, and
 * Stop clears the slot. Pause and Resume act on the slot and do nothing when it is empty.
 */
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class SpriteAnimation : ScriptExecutor
    {
        public SpriteAnimation(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public ScriptCommandState Play(string objectName, string animationName, bool reversed, bool loop)
        {
            var o = ScriptFacade.GetObject<SpriteItem>(objectName);
            var a = ScriptFacade.FindComponent<FrameAnimation>(o, animationName);
            a.Circled = loop;
            a.Reversed = reversed;

            if (o.ActualFrameAnimation != null)
            {
                o.ActualFrameAnimation.Stop();
            }

            // Set before StartAsync so Pause, Resume and Stop can reach it while the animation
            // runs.
            o.ActualFrameAnimation = a;
            return a.StartAsync();
        }

        [Browsable(true)]
        public void Pause(string objectName)
        {
            var o = ScriptFacade.GetObject<SpriteItem>(objectName);
            if (o.ActualFrameAnimation != null)
            {
                o.ActualFrameAnimation.Pause();
            }
        }

        [Browsable(true)]
        public void Resume(string objectName)
        {
            var o = ScriptFacade.GetObject<SpriteItem>(objectName);
            if (o.ActualFrameAnimation != null)
            {
                o.ActualFrameAnimation.Resume();
            }
        }

        [Browsable(true)]
        public void Stop(string objectName)
        {
            var o = ScriptFacade.GetObject<SpriteItem>(objectName);
            if (o.ActualFrameAnimation != null)
            {
                o.ActualFrameAnimation.Stop();
                o.ActualFrameAnimation = null;
            }
        }

        [Browsable(true)]
        public void SetFrame(string objectName, string animationName, int num)
        {
            var o = ScriptFacade.GetObject<SpriteItem>(objectName);
            var a = ScriptFacade.FindComponent<FrameAnimation>(o, animationName);

            a.FrameIndex = num;
            a.ApplyFrame();
            o.RiseChanged();
        }
    }
}
