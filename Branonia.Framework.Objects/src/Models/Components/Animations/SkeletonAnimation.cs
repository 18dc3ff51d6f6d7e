/*
 * Plays a skeleton animation by handing start, finish, duration and every time step to an
 * ISkeletonAnimationAdapter. The class itself passes on the playback flags and marks itself as the
 * skeleton's active skeletal animation. OverrideDuration, OnStart, OnFinish and InterpolateFrame
 * read Adapter without a null check, so SetAdapter must be called before any of them.
 */
using System;
using System.ComponentModel;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Components.Attributes;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    [ComponentAdapter]
    public class SkeletonAnimation : BasicAnimationModel<Skeleton, SkeletonAnimationFrame>
    {
        internal ISkeletonAnimationAdapter Adapter;

        [Browsable(true)]
        [PropertyEditorCategory("Skeleton Animation")]
        [PropertyEditorDisplayName("AnimationName")]
        [PropertyEditorDescription("AnimationName description")]
        public string AnimationName
        {
            get; set;
        }
        [Browsable(true)]
        [PropertyEditorCategory("Skeleton Animation")]
        [PropertyEditorDisplayName("BackToStartPose")]
        [PropertyEditorDescription("BackToStartPose description")]
        public bool BackToStartPose
        {
            get; set;
        }

        /// <summary>
        /// Name passed to the skeleton adapter as the target of a mix in SetMix.
        /// </summary>
        public string AdapterAnimationName;

        [Browsable(false)]
        public override float OverrideDuration
        {
            // Duration is whatever the adapter reports; there is no fallback when Adapter is null.
            get { return Adapter.Duration; }
        }

        public void SetAdapter(ISkeletonAnimationAdapter adapter)
        {
            Adapter = adapter;
        }

        public override void OnStart()
        {
            base.OnStart();
            Adapter.Start();
        }

        public override void OnFinish()
        {
            base.OnFinish();
            Adapter.Finish();
            // Clearing the skeleton's active animation on finish lets another animation claim it;
            // one that another animation has already claimed is left to it.
            if (AnimatedObject.ActualSkeletalAnimation == this)
                AnimatedObject.ActualSkeletalAnimation = null;
        }

        public void SetMix(string prev, float duration)
        {
            // Blends from the animation named prev into AdapterAnimationName over duration, using
            // the skeleton's own adapter rather than this animation's Adapter.
            AnimatedObject.GetSkeletonAdapter().SetMix(prev, AdapterAnimationName, duration);
        }

        internal float MixTime;
        /// <summary>
        /// Overrides the base InterpolateFrame, so frames and weights are ignored. Each step claims
        /// the skeleton as its active animation, then copies BackToStartPose, Reversed and Circled
        /// onto the adapter before Apply, so the adapter always works with the current settings.
        /// </summary>
        public override void InterpolateFrame(float time, BasicAnimationFrame from, BasicAnimationFrame to, float fromK, float toK)
        {
            if (AnimatedObject == null) return;
            AnimatedObject.ActualSkeletalAnimation = this;
            Adapter.BackToStartPose = BackToStartPose;
            Adapter.Reverse = Reversed;
            Adapter.Circled = Circled;
            Adapter.Apply(time, AnimatedObject);
            AnimatedObject.RiseChanged();
        }

        public override Type[] GetSupportedClasses()
        {
            return new[] { typeof(Skeleton) };
        }
    }
}
