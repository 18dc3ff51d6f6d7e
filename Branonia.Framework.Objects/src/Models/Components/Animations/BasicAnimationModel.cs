/*
 * Typed layer between BasicAnimation and concrete animations. It overrides the untyped frame hooks
 * by casting the frames to TFrame and forwarding them to On* virtual methods, and it exposes the
 * source as TObject.
 */
using System;
using Branonia.Framework.Objects.Models.Abstracts;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    public abstract class BasicAnimationModel<TObject, TFrame>: BasicAnimation where TFrame : BasicAnimationFrame<TObject> where TObject : VisualObject
    {
        [Browsable(false)]
        public TFrame FrameByIndex(int i) {
            // Returns null when the frame at i is not a TFrame; an index out of range throws.
            return Frames[i] as TFrame;
        }

        [Browsable(false)]
        public TObject AnimatedObject => Source as TObject;

        public virtual void OnSelectFrame(TFrame newSelection) {
        }

        public virtual void OnInterpolateFrame(float time, TFrame from, TFrame to, float fromK, float toK) {
        }

        public virtual TFrame OnCreateFrame(float time) {
            // Activator.CreateInstance<TFrame> requires TFrame to have a public parameterless
            // constructor. The base constructor then supplies the default interpolator and CloseIn
            // event.
            var result = Activator.CreateInstance<TFrame>();
            result.Time = time;
            return result;
        }

        public override void DoSelectFrame(BasicAnimationFrame newSelection) {
            OnSelectFrame(newSelection as TFrame);
        }

        public override BasicAnimationFrame DoCreateFrame(float time) {
            return OnCreateFrame(time);
        }

        public override void InterpolateFrame(float time, BasicAnimationFrame from, BasicAnimationFrame to, float fromK,
            float toK) {
            OnInterpolateFrame(time, from as TFrame, to as TFrame, fromK, toK);
        }

        public TFrame NewFrame(float time) {
            // Goes through AddFrame, so the add events fire and the list is re-sorted. A NaN time
            // places the frame automatically.
            return AddFrame(time) as TFrame;
        }      
    }
}
