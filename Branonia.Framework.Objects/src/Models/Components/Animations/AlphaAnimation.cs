/*
 * Fades a visual object's alpha from its current value to a target over a set duration. SetAlpha
 * records both end points and the duration, and the base animation then calls OnInterpolateFrame
 * with blending weights on each step.
 */
using System;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components.Attributes;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    [InternalComponent]
    public class AlphaAnimation : BasicAnimationModel<VisualObject, AlphaAnimationFrame>
    {
        private float _from;
        private float _to;
        private float _duration;

        [Browsable(false)]
        public override float OverrideDuration => _duration;

        public override void OnInterpolateFrame(float time, AlphaAnimationFrame alphaAnimationFrame,
            AlphaAnimationFrame animationFrame, float fromK, float toK) {
            // Frame arguments are ignored; only the stored end points are blended. Example:
            // current alpha 255 and SetAlpha(0.5f, 2f) give _to 127.5, and weights 0.5/0.5 give
            // 191.25, which is cast to byte 191.
            var a = _from*fromK + _to*toK;
            AnimatedObject.Color = new Color(AnimatedObject.Color, (byte) a);
        }

        public void SetAlpha(float value, float duration) {
            _from = AnimatedObject.Color.A;
            // value is a 0–1 fraction, scaled here to the 0–255 byte range of Color.A.
            _to = value*255f;
            _duration = duration;
        }

        public override Type[] GetSupportedClasses() {
            return new[] {typeof (VisualObject)};
        }
    }
}
