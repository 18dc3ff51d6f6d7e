/*
 * Maps an animation's raw step between two frames to an eased step; the base class returns it
 * unchanged and the subclass applies a sine curve.
 */
using System;
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    [TypeConverter(typeof(ConverterInterpolator))]
    public class AnimationInterpolator
    {
        public override String ToString() {
            return "Default";
        }

        /// <summary>
        /// BasicAnimation.ApplyFrame passes the raw step here and weights the earlier frame by one
        /// minus the result.
        /// </summary>
        public virtual Single Interpolate(Single value) {
            return value;
        }
    }

    public class SmoothStartAndFinishInterpolator : AnimationInterpolator
    {
        public override String ToString() {
            return "SmoothStartAndFinish";
        }

        /// <summary>
        /// Sine ease: 0 gives 0, 0.5 gives 0.5 and 1 gives 1, slow at both ends.
        /// </summary>
        public Single InterpolateSine(Single value) {
            // Shifting and scaling puts the step on the rising half of the sine: 0.25 gives
            // sin(-pi/4) = -0.707, then 0.146.
            value -= 0.5f;
            value *= MathF.PI;
            return (MathF.Sin(value) + 1f) * 0.5f;
        }

        public override Single Interpolate(Single value) {
            return InterpolateSine(value);
        }
    }
}
