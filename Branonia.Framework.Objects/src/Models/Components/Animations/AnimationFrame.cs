/*
 * Defines the keyframe types that animations store and interpolate between. A base frame holds its
 * time, an interpolator for easing toward the next frame, an optional sound and a CloseIn event
 * that fire when playback enters the frame. A generic subclass routes the untyped
 * Update(VisualObject) call to a typed OnUpdate, and AlphaAnimationFrame adds no data of its own.
 */
using System.ComponentModel;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    public class BasicAnimationFrame
    {
        /// <summary>
        /// Задаваемое время фрейма
        /// </summary>
        public float Time;

        [Browsable(true)]
        [PropertyEditorCategory("Basic animation frame")]
        [PropertyEditorDisplayName("FrameTime")]
        [PropertyEditorDescription("FrameTime description")]
        public float FrameTime {
            get {
                return Time;
            }
            set {
                Time = value;
            }
        }

        [PropertyEditorCategory("Basic animation frame")]

        [PropertyEditorDisplayName("Interpolator")]
        [PropertyEditorDescription("Interpolator description")]
        [Browsable(true)]
        public AnimationInterpolator Interpolator { get; set; }

        [PropertyEditorCategory("Events")]
        [PropertyEditorDisplayName("CloseIn")]
        [PropertyEditorDescription("CloseIn description")]
        [Browsable(true)]
        public EventAnimationFrame CloseIn { get; set; }

        /// <summary>
        /// One shared instance is used by ApplyFrame when an animation has no frames. CloseIn is
        /// null here, so no script is raised for it.
        /// </summary>
        public static BasicAnimationFrame Empty = new BasicAnimationFrame() { CloseIn = null };

        /// <summary>
        /// Sound is backed by this field rather than an auto-property so that
        /// BasicAnimation.GetResources can pass it by ref to Resource.Renew.
        /// </summary>
        internal ResourceSoundEffect SoundInternal;

        [PropertyEditorCategory("Basic animation frame")]
        [PropertyEditorDisplayName("Sound")]
        [PropertyEditorDescription("Sound description")]
        [Browsable(true)]
        public ResourceSoundEffect Sound {
            get {
                return SoundInternal;
            }
            set {
                SoundInternal = value;
            }
        }

        /// <summary>
        /// Every new frame starts with a default interpolator and an empty event, so CloseIn is
        /// non-null unless it is set to null later.
        /// </summary>
        public BasicAnimationFrame() {
            Interpolator = new AnimationInterpolator();
            CloseIn = new EventAnimationFrame();
        }

        /// <summary>
        /// Called by BasicAnimation when a frame is added or updated, to copy state from the
        /// animated object into the frame. The base version does nothing.
        /// </summary>
        public virtual void Update(VisualObject source) {
        }
    }

    public class BasicAnimationFrame<TObject>: BasicAnimationFrame where TObject: VisualObject
    {
        public virtual void OnUpdate(TObject source) {
        }

        public override void Update(VisualObject source) {
            // The cast yields null when source is not a TObject, so OnUpdate overrides must handle
            // null.
            OnUpdate(source as TObject);
        }
    }

    public class AlphaAnimationFrame : BasicAnimationFrame<VisualObject>
    {
    }     
}
