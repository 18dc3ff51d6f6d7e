/*
 * Animates a visual object's transform and colour between keyframes. Compile turns each frame's
 * absolute transform into a running origin plus the delta to the previous frame, measured from the
 * first frame. During playback OnInterpolateFrame builds an offset from the target frame and
 * pushes a reused AnimationContainer onto the object. That container's origin is either the first
 * frame's transform (Absolute) or a copy of the Source transform taken at compile time.
 * SetTranslate, SetScale and SetRotate replace all frames with a two-frame animation from the
 * current transform.
 */
using System.ComponentModel;
using System.Linq;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components.Attributes;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    [ComponentName("Transform Animation")]
    public class TransformAnimation : BasicAnimationModel<VisualObject, TransformAnimationFrame>
    {

        /// <summary>
        /// Hold the two frames created by the most recent SetTranslate, SetScale or SetRotate call.
        /// </summary>
        private TransformAnimationFrame _from;
        private TransformAnimationFrame _to;

        private bool _absolute = true;

        /// <summary>
        /// _sourceOrigin is the Source transform copied at Compile; _origin is the first frame's
        /// transform. Absolute chooses which of the two becomes the container's origin.
        /// </summary>
        private ObjectTransform _sourceOrigin = new ObjectTransform();
        private ObjectTransform _origin = new ObjectTransform();

        /// <summary>
        /// Both are reused on every step instead of being allocated anew, so each push passes the
        /// same container instance.
        /// </summary>
        private readonly ObjectTransform _offset = new ObjectTransform();
        private readonly AnimationContainer _container = new AnimationContainer();

        public override void OnSelectFrame(TransformAnimationFrame newSelection)
        {
            // A clone keeps later changes to the object's transform from altering the stored
            // frame.
            AnimatedObject.Transform = newSelection.Transform.CreateClone();
            AnimatedObject.Color = newSelection.Color;
        }

        public override void Change()
        {
        }
        
        [Browsable(true)]
        [PropertyEditorDisplayName("Absolute")]
        [PropertyEditorDescription("Absolute description")]
        [PropertyEditorCategory("Transform animation")]
        public bool Absolute
        {
            get { return _absolute; }
            set
            {
                _absolute = value;
            }
        }

        public void SetTranslate(Vector to, float duration)
        {
            Frames.Clear();
            // Both frames start from a clone of the current transform, so only the position
            // differs between them; Compile then rebuilds the deltas.
            _from = NewFrame(0f);
            _from.Transform = AnimatedObject.Transform.CreateClone();
            _to = NewFrame(duration);
            _to.Transform = AnimatedObject.Transform.CreateClone();
            _to.Transform.Position = to;
            Compile();
        }

        public void SetScale(Vector to, float duration)
        {
            Frames.Clear();
            _from = NewFrame(0f);
            _from.Transform = AnimatedObject.Transform.CreateClone();
            _to = NewFrame(duration);
            _to.Transform = AnimatedObject.Transform.CreateClone();
            _to.Transform.Scale = to;
            Compile();
        }

        public void SetRotate(float to, float duration)
        {
            Frames.Clear();
            _from = NewFrame(0f);
            _from.Transform = AnimatedObject.Transform.CreateClone();
            _to = NewFrame(duration);
            _to.Transform = AnimatedObject.Transform.CreateClone();
            _to.Transform.Rotation = to;
            Compile();
        }

        public float InterpolateValue(float from, float to, float fromK, float toK, float origin)
        {
            // Equal endpoints (within MathF.EqualEpsilon) return origin instead of the blend. For
            // example, from = to = 2 gives origin, whereas 0 to 4 at toK 0.25 gives 1.
            return MathF.Equal(from, to, MathF.EqualEpsilon) ? origin : from*fromK + to*toK;
        }

        public override void OnStart()
        {
            base.OnStart();
            Compile();
        }

        public override void OnFinish()
        {
            base.OnFinish();
            // In relative mode the accumulated offset is cleared on finish; in absolute mode, or
            // with StaticTime, the last offset stays in the container.
            if (!Absolute && !StaticTime)
            {
                _offset.Position = Vector.Empty;
                _offset.Scale = Vector.Empty;
                _offset.Pivot = Vector.Empty;
                _offset.Rotation = 0f;
            }
        }

        public override void OnInterpolateFrame(float time, TransformAnimationFrame from, TransformAnimationFrame to,
                                                float fromK, float toK)
        {
            if (from == null) return;
            if (to == null) return;
            // The offset is recomputed only while Executing or with StaticTime. Otherwise the
            // previous offset is pushed again. For example, with PositionOrigin (10, 0),
            // PositionOffset (5, 5) and toK 0.5, the position offset is (12.5, 2.5).
            if (Executing || StaticTime)
            {
                _offset.Position = to.PositionOrigin + to.PositionOffset*toK;
                _offset.Scale = to.ScaleOrigin + to.ScaleOffset*toK;
                _offset.Pivot = to.PivotOrigin + to.PivotOffset*toK;
                _offset.Rotation = to.RotationOrigin + to.RotationOffset*toK;
            }

            _container.Offset = _offset;

            // Colour, unlike the transform, is blended from both frames using their weights.
            _container.Color = from.Color*fromK + to.Color*toK;
            if (Absolute)
            {
                _container.IsAbsolute = Absolute;
                _container.Origin = _origin;
            }
            else
            {
                _container.IsAbsolute = Absolute;
                _container.Origin = _sourceOrigin;
            }
            _container.RiseEvents = RiseEvents;
            AnimatedObject.PushAnimation(_container);
        }

        
        public void Compile()
        {
            if (Frames.Count == 0) return;
            var firstFrame = Frames.First() as TransformAnimationFrame;
            // The Source transform is captured before the first frame is checked, so relative mode
            // gets a fresh origin even when that check returns early.
            _sourceOrigin = Source.Transform.CreateClone();
            if (firstFrame == null) return;
            _origin = firstFrame.Transform;
            // The first frame is the reference point, so its origin and delta are zero.
            firstFrame.PositionOrigin = Vector.Empty;
            firstFrame.PositionOffset = Vector.Empty;
            firstFrame.PivotOrigin = Vector.Empty;
            firstFrame.PivotOffset = Vector.Empty;
            firstFrame.ScaleOrigin = Vector.Empty;
            firstFrame.ScaleOffset = Vector.Empty;
            firstFrame.RotationOrigin = 0f;
            firstFrame.RotationOffset = 0f;

            Color firstColor = firstFrame.Color;
            _container.ChangeColor = false;
            for (var i = 1; i < Frames.Count; i++)
            {
                var thisFrame = Frames[i] as TransformAnimationFrame;
                var prevFrame = Frames[i - 1] as TransformAnimationFrame;

                // ChangeColor becomes true as soon as any later frame's colour value differs from
                // the first frame's.
                if (thisFrame.Color.Value != firstColor.Value)
                {
                    _container.ChangeColor = true;
                }

                if (thisFrame == null) continue;
                if (prevFrame == null) continue;
                // The origin is the sum of all earlier deltas and the offset is the change from
                // the previous frame. For example, positions (0, 0), (10, 0), (15, 5) give frame 1
                // origin (0, 0) and offset (10, 0), and frame 2 origin (10, 0) and offset (5, 5).
                thisFrame.PivotOrigin = prevFrame.PivotOrigin + prevFrame.PivotOffset;
                thisFrame.PositionOrigin = prevFrame.PositionOrigin + prevFrame.PositionOffset;
                thisFrame.ScaleOrigin = prevFrame.ScaleOrigin + prevFrame.ScaleOffset;
                thisFrame.RotationOrigin = prevFrame.RotationOrigin + prevFrame.RotationOffset;

                thisFrame.PivotOffset = thisFrame.Transform.Pivot - prevFrame.Transform.Pivot;
                thisFrame.PositionOffset = thisFrame.Transform.Position - prevFrame.Transform.Position;
                thisFrame.ScaleOffset = thisFrame.Transform.Scale - prevFrame.Transform.Scale;
                thisFrame.RotationOffset = thisFrame.Transform.Rotation - prevFrame.Transform.Rotation;
            }
        }

        public override System.Type[] GetSupportedClasses()
        {
            return new[] {typeof (VisualObject)};
        }
    }
}
