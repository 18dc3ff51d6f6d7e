/*
 * Script commands that drive SkeletonAnimation components on Skeleton objects found by name.
 * Lookups go through ScriptFacade, so an unknown object or animation raises ScriptException.
 * Pause, Resume and Stop act on the object's ActualSkeletalAnimation and do nothing when it is
 * null. SetTime applies a frame of the named animation at the given time without starting
 * playback.
 */
using System.ComponentModel;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class SkeletalAnimation : ScriptExecutor
    {
        [Browsable(true)]
        public SkeletalAnimation(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        /// <summary>
        /// Steps run in this order: set flags on the component, stop whatever is current, stop
        /// idle, then start. StartIdle is chained to the returned state's callback so idle resumes
        /// when the command completes. The loop and reversed flags stay on the component for later
        /// starts.
        /// </summary>
        [Browsable(true)]
        public ScriptCommandState Play(string objectName, string animationName, bool reversed, bool loop)
        {
            var o = ScriptFacade.GetObject<Skeleton>(objectName);
            var a = ScriptFacade.FindComponent<SkeletonAnimation>(o, animationName);
            a.Circled = loop;
            a.Reversed = reversed;

            if (o.ActualSkeletalAnimation != null)
            {
                o.ActualSkeletalAnimation.Stop();
            }

            o.StopIdle();

            var commandState = a.StartAsync();
            commandState.Callback += o.StartIdle;

            return commandState;
        }

        [Browsable(true)]
        public void Pause(string objectName)
        {
            var o = ScriptFacade.GetObject<Skeleton>(objectName);
            if (o.ActualSkeletalAnimation == null)
            {
                return;
            }

            o.ActualSkeletalAnimation.Pause();
        }

        [Browsable(true)]
        public void Resume(string objectName)
        {
            var o = ScriptFacade.GetObject<Skeleton>(objectName);
            if (o.ActualSkeletalAnimation == null)
            {
                return;
            }

            o.ActualSkeletalAnimation.Resume();
        }

        [Browsable(true)]
        public void Stop(string objectName)
        {
            var o = ScriptFacade.GetObject<Skeleton>(objectName);
            if (o.ActualSkeletalAnimation == null)
            {
                return;
            }

            o.ActualSkeletalAnimation.Stop();
        }

        [Browsable(true)]
        public void SetTime(string objectName, string animationName, float time)
        {
            var o = ScriptFacade.GetObject<Skeleton>(objectName);
            var a = ScriptFacade.FindComponent<SkeletonAnimation>(o, animationName);

            a.ApplyFrame(time, false);
        }
    }
}
