/*
 * Keyframe data for TransformAnimation. Update or the editor proxies fill Transform and Color.
 * TransformAnimation.Compile then walks the frames in order and turns each frame's Transform into
 * the internal Origin and Offset totals. During playback the target frame's totals give the pushed
 * offset, and the colour is blended from both frames. Any change to Transform after Compile is not
 * seen during playback until Compile runs again, which TransformAnimation does in OnStart.
 */
using System.ComponentModel;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    /// <summary>
    /// A keyframe holding a full transform and colour; Compile fills the internal origin and offset
    /// fields.
    /// </summary>
    public class TransformAnimationFrame : BasicAnimationFrame<VisualObject>
    {
        /// <summary>
        /// Written by TransformAnimation.Compile; they hold nothing meaningful before it runs.
        /// </summary>
        internal Vector PivotOrigin;
        internal Vector PivotOffset;
        /// <summary>
        /// Playback sets the position offset to PositionOrigin + PositionOffset*toK of the target
        /// frame. With positions 0, 3, 5, the third frame has origin 3 and offset 2, so halfway
        /// gives 3 + 2*0.5 = 4, the movement since the first keyframe.
        /// </summary>
        internal Vector PositionOrigin;
        internal Vector PositionOffset;
        internal Vector ScaleOrigin;
        internal Vector ScaleOffset;
        /// <summary>
        /// Rotation steps are plain float differences with no wrapping, so going from 350 to 10
        /// gives a step of -340.
        /// </summary>
        internal float RotationOrigin;
        internal float RotationOffset;

        private Color _color;

        /// <summary>
        /// The proxy properties dereference Transform unchecked, so it must not be null; the
        /// constructor guarantees this for a new frame.
        /// </summary>
        public TransformAnimationFrame()
        {
            Transform = new ObjectTransform();
            // Keyframes start white so a new frame does not tint the object.
            _color = Color.White;
        }

        /// <summary>
        /// Compile keeps the first frame's Transform itself as the absolute-mode origin, so editing
        /// that object later also moves the origin in use.
        /// </summary>
        [Browsable(false)]
        public ObjectTransform Transform
        {
            get;
            set;
        }

        /// <summary>
        /// Playback blends this with the other frame's colour by fromK and toK, and Compile
        /// compares its Value with the first frame's to decide whether colour is animated at all.
        /// </summary>
        [Browsable(false)]
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// After Update the Origin and Offset fields no longer match Transform until Compile runs
        /// again.
        /// </summary>
        public override void Update(VisualObject source)
        {
            // The transform is cloned so later moves of the object do not change this keyframe.
            Transform = source.Transform.CreateClone();
            _color = source.Color;
        }

        /// <summary>
        /// These editor proxies read and write Transform directly and are not serialised, since
        /// Transform already stores the data.
        /// </summary>
        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Pivot")]
        [PropertyEditorDisplayName("PivotX")]
        [PropertyEditorDescription("PivotX description")]
        public float PivotX
        {
            // Pivot, position, scale and rotation proxies all write into the shared Transform, so
            // they take effect through Compile like any other transform change.
            get { return Transform.PivotX; }
            set { Transform.PivotX = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Pivot")]
        [PropertyEditorDisplayName("PivotY")]
        [PropertyEditorDescription("PivotY description")]
        public float PivotY
        {
            get { return Transform.PivotY; }
            set { Transform.PivotY = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Pivot")]
        [PropertyEditorDisplayName("PivotZ")]
        [PropertyEditorDescription("PivotZ description")]
        public float PivotZ
        {
            get { return Transform.PivotZ; }
            set { Transform.PivotZ = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Position")]
        [PropertyEditorDisplayName("PositionX")]
        [PropertyEditorDescription("PositionX description")]
        public float PositionX
        {
            get { return Transform.PositionX; }
            set { Transform.PositionX = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Position")]
        [PropertyEditorDisplayName("PositionY")]
        [PropertyEditorDescription("PositionY description")]
        public float PositionY
        {
            get { return Transform.PositionY; }
            set { Transform.PositionY = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Position")]
        [PropertyEditorDisplayName("PositionZ")]
        [PropertyEditorDescription("PositionZ description")]
        public float PositionZ
        {
            get { return Transform.PositionZ; }
            set { Transform.PositionZ = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Size")]
        [PropertyEditorDisplayName("ScaleX")]
        [PropertyEditorDescription("ScaleX description")]
        public float ScaleX
        {
            get { return Transform.ScaleX; }
            set { Transform.ScaleX = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Size")]
        [PropertyEditorDisplayName("ScaleY")]
        [PropertyEditorDescription("ScaleY description")]
        public float ScaleY
        {
            get { return Transform.ScaleY; }
            set { Transform.ScaleY = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Transform Size")]
        [PropertyEditorDisplayName("ScaleZ")]
        [PropertyEditorDescription("ScaleZ description")]
        public float ScaleZ
        {
            get { return Transform.ScaleZ; }
            set { Transform.ScaleZ = value; }
        }

        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Rotation")]
        [PropertyEditorDisplayName("Rotation")]
        [PropertyEditorDescription("Rotation description")]
        public float Rotation
        {
            get { return Transform.Rotation; }
            set { Transform.Rotation = value; }
        }
        
        /// <summary>
        /// Colour channels are shown as 0 to 1 and kept as bytes: 0.5 gives (byte)127.5 = 127,
        /// which reads back as about 0.498.
        /// </summary>
        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorR")]
        [PropertyEditorDescription("ColorR description")]
        public float ColorR
        {
            get { return _color.R / 255f; }
            // The float-to-byte cast truncates, so a value just under a whole step drops to the
            // lower byte.
            set { _color.R = (byte) (value*255f); }
        }
        
        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorG")]
        [PropertyEditorDescription("ColorG description")]
        public float ColorG
        {
            get { return _color.G / 255f; }
            // Each channel setter changes only its own byte and leaves the other three as they
            // are.
            set { _color.G = (byte) (value*255f); }
        }
        
        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorB")]
        [PropertyEditorDescription("ColorB description")]
        public float ColorB
        {
            get { return _color.B / 255f; }
            set { _color.B = (byte) (value*255f); }
        }
        
        [PropertyEditorCategory("Visual Color")]
        [BranoniaPropertyIgnore]
        [Browsable(true)]
        [PropertyEditorDisplayName("ColorA")]
        [PropertyEditorDescription("ColorA description")]
        public float ColorA
        {
            get { return _color.A / 255f; }
            // Alpha 1 gives 255 and 0 gives 0, so both ends of the range read back exactly.
            set { _color.A = (byte) (value*255f); }
        }
    }
}
