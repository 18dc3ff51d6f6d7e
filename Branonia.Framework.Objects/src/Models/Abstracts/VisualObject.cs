/*
 * Defines the shared base for objects placed in a scene tree: each object has a local transform, a
 * colour, visibility, lock and interaction flags, and an ordered list of child objects. The scene,
 * package and layer are looked up on demand by walking Parent, then Layer, then a fallback scene.
 * Most "full" values (colour, transform, scale, rotation, highlight, interactivity) are built by
 * recursing up the Parent chain and combining with the local value. Animations are pushed into a
 * buffer and folded into the transform and colour by ApplyAnimation, which the scene runs as a
 * one-time action. Child add, insert and remove calls raise package events before and after the
 * list changes, so they need a non-null Package.
 */
using Branonia.Framework.Engine;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;
using Branonia.Framework.Script;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Abstracts
{
    /// <summary>
    /// Subclasses supply the collider and resource handling. This class owns the hierarchy, the
    /// transform composition and the animation buffering.
    /// </summary>
    public abstract class VisualObject : BasicSceneObject, IObjectsList, ILayerEditorObject
    {
        /// <summary>
        /// Zero means "not set". GetParentTransformIndex then falls back to the nearest ancestor
        /// with a non-zero value.
        /// </summary>
        internal int TransformIndex;
        bool _userInteractions;
        /// <summary>
        /// When true, IsInteractive is false for this object and for every descendant, whatever
        /// UserInteractions says.
        /// </summary>
        internal bool InteractionsLock;

        internal TransformAnimation ActualTransformAnimation;
        internal SoundComponent ActualSoundComponent;

        bool _visible;

        bool _renderOnChildsRender;

        float _highlightLevel;

        public VisualObject Parent;

        internal bool Static;

        /// <summary>
        /// Scene used only when the object has neither a Parent nor a Layer. See the Scene
        /// property.
        /// </summary>
        protected BasicScene SceneReplace;
        /// <summary>
        /// The Collider property calls this first and only asks for an UpdateCollider when the
        /// result is Empty and the object is interactive.
        /// </summary>
        protected abstract Collider GetCollider();
        public abstract void UpdateCollider();

        public abstract void OnRemoveResource(Resource resource);
        public abstract void OnUpdateResource(Resource resource);

        /// <summary>
        /// The base version unions only the children's full bounds, recursively. Children whose
        /// bounds are invalid are skipped. With no children, or only invalid ones, the untouched
        /// new Bounds() is returned.
        /// </summary>
        public virtual Bounds GetFullBounds()
        {
            Bounds result = new Bounds();

            foreach (var it in Childs)
            {
                var r = it.GetFullBounds();

                if (r.IsValid())
                {
                    // Testing both corners of each child box grows the result to enclose that
                    // whole box.
                    result.Test(r.Min);
                    result.Test(r.Max);
                }
            }

            return result;
        }

        Color _color = Color.White;
        /// <summary>
        /// Relative animation offsets from the last ApplyAnimation. GetFullTransform layers them
        /// over Transform, so they never change the stored Transform itself.
        /// </summary>
        ObjectTransform _animationTransform = new ObjectTransform();
        /// <summary>
        /// Containers pushed since the last ApplyAnimation. It is emptied each time they are
        /// applied.
        /// </summary>
        readonly List<AnimationContainer> _animationBuffer = new List<AnimationContainer>();
        bool _highLighted;
        internal ScriptMachine TalkMachine = new ScriptMachine();
        private Layer _layer;
        private AlphaAnimation _alphaAnimation;
        private TransformAnimation _translateAnimation;
        private TransformAnimation _rotateAnimation;
        private TransformAnimation _scaleAnimation;

        /// <summary>
        /// Order matters: InsertAfter and InsertBefore place by index, and the search, Foreach and
        /// visibility code walk it front to back.
        /// </summary>
        public List<VisualObject> Childs = new List<VisualObject>();

        protected VisualObject()
        {
            // Init runs with Parent still null, so setting Visible inside it cannot hide any
            // siblings.
            Init();
        }

        protected VisualObject(Layer layer, string name)
            : base(name)
        {
            Init();
            // Layer is set after Init so that Transform already exists when the setter runs
            // GotLayer.
            Layer = layer;
        }

        /// <summary>
        /// Returns the containers above this object, outermost first, without the object itself.
        /// Parents are pushed nearest first, then the layer chain, and Stack.ToArray yields them in
        /// pop order. Example: object O under parent P, where P.Layer is L1 and L1.Parent is L0.
        /// The pushes are P, L1, L0, and the array is [L0, L1, P].
        /// </summary>
        public ILayerEditorObject[] GetParentListPath()
        {
            Stack<ILayerEditorObject> result = new Stack<ILayerEditorObject>();

            VisualObject parent = Parent;
            Layer layer = Layer;

            while (parent != null)
            {
                // Each step overwrites layer, so after the loop it holds the outermost parent's
                // Layer. With no parent, the object's own Layer is used.
                layer = parent.Layer;

                result.Push(parent);

                parent = parent.Parent;
            }
            while (layer != null)
            {
                result.Push(layer);

                layer = layer.Parent;
            }

            return result.ToArray();
        }

        [PropertyEditorCategory("Layout: Anchor")]
        [PropertyEditorDisplayName("AnchorLeft")]
        [PropertyEditorDescription("AnchorLeft description")]
        [Browsable(true)]
        public bool AnchorLeft { get; set; }

        [PropertyEditorCategory("Layout: Anchor")]
        [PropertyEditorDisplayName("AnchorTop")]
        [PropertyEditorDescription("AnchorTop description")]
        [Browsable(true)]
        public bool AnchorTop { get; set; }

        [PropertyEditorCategory("Layout: Anchor")]
        [PropertyEditorDisplayName("AnchorRight")]
        [PropertyEditorDescription("AnchorRight description")]
        [Browsable(true)]
        public bool AnchorRight { get; set; }

        [PropertyEditorCategory("Layout: Anchor")]
        [PropertyEditorDisplayName("AnchorBottom")]
        [PropertyEditorDescription("AnchorBottom description")]
        [Browsable(true)]
        public bool AnchorBottom { get; set; }

        [PropertyEditorCategory("Visual properties")]
        [PropertyEditorDisplayName("AdditiveBlend")]
        [PropertyEditorDescription("AdditiveBlend description")]
        [Browsable(true)]
        public bool AdditiveBlend { get; set; }

        [PropertyEditorCategory("Optimization properties")]
        [PropertyEditorDisplayName("OptimizeTransform")]
        [PropertyEditorDescription("OptimizeTransform description")]
        [Browsable(true)]
        public bool OptimizeTransform { get; set; }

        /// <summary>
        /// Returns 0 when the object is not in a package. Otherwise it returns its own non-zero
        /// TransformIndex or the nearest ancestor's. Example: self 0, parent 0, grandparent 5 gives
        /// 5. If every link is 0, the result is 0.
        /// </summary>
        public int GetParentTransformIndex()
        {
            if (Package == null)
                return 0;

            if (TransformIndex != 0)
            {
                return TransformIndex;
            }
            else
                if (Parent == null)
                    return 0;
                else
                    return Parent.GetParentTransformIndex();
        }

        /// <summary>
        /// Finds the nearest ancestor that is a T. The object itself is never tested. The result is
        /// null when no ancestor matches.
        /// </summary>
        public T GetParent<T>() where T:VisualObject
        {
            if (Parent == null)
                return null;

            var parent = Parent;

            while (parent != null)
            {
                var result = parent as T;

                if (result != null)
                {
                    return result;
                }

                parent = parent.Parent;
            }

            return null;
        }


        /// <summary>
        /// Collects resources from every child subtree, then from this object's own components.
        /// Duplicates are kept, so a resource shared by two children appears twice.
        /// </summary>
        public override IEnumerable<Resource> GetResources()
        {
            List<Resource> result = new List<Resource>();

            foreach (var it in Childs)
            {
                result.AddRange(it.GetResources());
            }

            foreach (var it in Components)
            {
                result.AddRange(it.GetResources());
            }

            return result;
        }

        /// <summary>
        /// The base state is reset first, then each child subtree, then this object's components.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            foreach (var it in Childs)
                it.Reset();

            foreach (var it in Components)
                it.Reset();
        }

        /// <summary>
        /// This override walks children only. Components are not visited here.
        /// </summary>
        public override void SaveLocalState()
        {
            base.SaveLocalState();

            foreach(var it in Childs)
            {
                it.SaveLocalState();
            }
        }

        [Browsable(false)]
        public Collider Collider
        {
            get
            {
                var result = GetCollider();

                if (result.Empty)
                {
                    if(IsInteractive)
                    {
                        UpdateCollider();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// When the object is in a scene, the transform-changed handling is deferred to a one-time
        /// scene action; without a scene it runs at once, and raises no event while there is no
        /// package.
        /// </summary>
        public void RiseTransformChanged()
        {
            var scene = Scene;

            if (scene != null)
            {
                scene.AddOneTimeAction(ApplyTransformChanged);
            }
            else
            {
                ApplyTransformChanged();
            }
        }

        /// <summary>
        /// Raises the general change event, then refreshes the collider only for interactive
        /// objects.
        /// </summary>
        public virtual void ApplyChanged()
        {
            RiseChanged();

            if(IsInteractive)
                UpdateCollider();
        }

        /// <summary>
        /// The package delegate is chosen by the runtime type (GetType()), so each subclass can get
        /// its own transform-changed handling.
        /// </summary>
        public virtual void ApplyTransformChanged()
        {
            if (Package != null)
                Package.Delegate.GetDelegate(GetType()).RiseTransformChanged(Package, this);

            if (IsInteractive)
                UpdateCollider();
        }

        [Browsable(false)]
        public bool IsInteractive
        {
            get
            {
                if (Parent == null)
                    return UserInteractions && !InteractionsLock;
                else
                    return Parent.IsInteractive && UserInteractions && !InteractionsLock;
            }
        }

        [PropertyEditorCategory("Physical properties")]
        [PropertyEditorDisplayName("UserInteractions")]
        [PropertyEditorDescription("UserInteractions description")]
        [Browsable(true)]
        public bool UserInteractions
        {
            get
            {
                return _userInteractions;
            }
            set
            {
                _userInteractions = value;
            }
        }

        [PropertyEditorCategory("Visual properties")]
        [PropertyEditorDisplayName("ChildsVisibility")]
        [PropertyEditorDescription("ChildsVisibility description")]
        [Browsable(true)]
        public ChildsVisibility ChildsVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Depth-first, pre-order search of the subtree below this object. It returns the first
        /// child whose Name matches and never compares this object's own name. The result is null
        /// if nothing matches.
        /// </summary>
        public VisualObject FindObjectByName(string name)
        {
            foreach (var it in Childs)
            {
                if (it.Name == name)
                    return it;

                var r = it.FindObjectByName(name);

                if (r != null)
                    return r;
            }

            return null;
        }

        [Browsable(false)]
        public AlphaAnimation AlphaAnimation
        {
            get
            {
                return _alphaAnimation;
            }
        }
        [Browsable(false)]
        public TransformAnimation TranslateAnimation
        {
            get
            {
                return _translateAnimation;
            }
        }
        [Browsable(false)]
        public TransformAnimation RotateAnimation
        {
            get
            {
                return _rotateAnimation;
            }
        }
        [Browsable(false)]
        public TransformAnimation ScaleAnimation
        {
            get
            {
                return _scaleAnimation;
            }
        }
        [Browsable(false)]
        public override DataPackage Package
        {
            get
            {
                if (Scene != null)
                    return Scene.OwnerPackage;

                return null;
            }
        }
        [Browsable(false)]
        public override BasicScene ActualScene
        {
            get { return Scene; }
        }
        [Browsable(false)]
        public BasicScene Scene
        {
            get
            {
                if (Parent != null)
                    return Parent.Scene;
                if (Layer != null)
                    return Layer.Scene;

                return SceneReplace;
            }
        }
        [Browsable(false)]
        public Layer Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
                if (_layer != null)
                {
                    GotLayer();
                }
            }
        }
        [Browsable(false)]
        public Layer GetLayer()
        {
            if (_layer == null)
            {
                if (Parent == null)
                    return null;

                return Parent.GetLayer();
            }

            return _layer;
        }

        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorR")]
        [PropertyEditorDescription("ColorR description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ColorR
        {
            get
            {
                return _color.R / 255.0f;
            }
            set
            {
                _color.R = (byte)(value * 255.0f);
            }
        }
        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorG")]
        [PropertyEditorDescription("ColorG description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ColorG
        {
            get
            {
                return _color.G / 255.0f;
            }
            set
            {
                _color.G = (byte)(value * 255.0f);
            }
        }
        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorB")]
        [PropertyEditorDescription("ColorB description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ColorB
        {
            get
            {
                return _color.B / 255.0f;
            }
            set
            {
                _color.B = (byte)(value * 255.0f);
            }
        }
        [PropertyEditorCategory("Visual Color")]
        [PropertyEditorDisplayName("ColorA")]
        [PropertyEditorDescription("ColorA description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ColorA
        {
            get
            {
                return _color.A / 255.0f;
            }
            set
            {
                _color.A = (byte)(value * 255.0f);
            }
        }

        [PropertyEditorCategory("Transform Pivot")]
        [PropertyEditorDisplayName("PivotX")]
        [PropertyEditorDescription("PivotX description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float PivotX
        {
            get
            {
                return Transform.PivotX;
            }
            set
            {
                Transform.PivotX = value;
            }
        }
        [PropertyEditorCategory("Transform Pivot")]
        [PropertyEditorDisplayName("PivotY")]
        [PropertyEditorDescription("PivotY description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float PivotY
        {
            get
            {
                return Transform.PivotY;
            }
            set
            {
                Transform.PivotY = value;
            }
        }
        [PropertyEditorCategory("Transform Pivot")]
        [PropertyEditorDisplayName("PivotZ")]
        [PropertyEditorDescription("PivotZ description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float PivotZ
        {
            get
            {
                return Transform.PivotZ;
            }
            set
            {
                Transform.PivotZ = value;
            }
        }
        [PropertyEditorCategory("Transform Position")]
        [PropertyEditorDisplayName("PositionX")]
        [PropertyEditorDescription("PositionX description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float PositionX
        {
            get
            {
                return Transform.PositionX;
            }
            set
            {
                Transform.PositionX = value;
            }
        }
        [PropertyEditorCategory("Transform Position")]
        [PropertyEditorDisplayName("PositionY")]
        [PropertyEditorDescription("PositionY description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float PositionY
        {
            get
            {
                return Transform.PositionY;
            }
            set
            {
                Transform.PositionY = value;
            }
        }
        [PropertyEditorCategory("Transform Position")]
        [PropertyEditorDisplayName("PositionZ")]
        [PropertyEditorDescription("PositionZ description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float PositionZ
        {
            get
            {
                return Transform.PositionZ;
            }
            set
            {
                Transform.PositionZ = value;
            }
        }
        [PropertyEditorCategory("Transform rotation")]
        [PropertyEditorDisplayName("Rotation")]
        [PropertyEditorDescription("Rotation description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float Rotation
        {
            get
            {
                return Transform.Rotation;
            }
            set
            {
                Transform.Rotation = value;
            }
        }
        [PropertyEditorCategory("Transform Scale")]
        [PropertyEditorDisplayName("ScaleX")]
        [PropertyEditorDescription("ScaleX description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ScaleX
        {
            get
            {
                return Transform.ScaleX;
            }
            set
            {
                Transform.ScaleX = value;
            }
        }
        [PropertyEditorCategory("Transform Scale")]
        [PropertyEditorDisplayName("ScaleY")]
        [PropertyEditorDescription("ScaleY description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ScaleY
        {
            get
            {
                return Transform.ScaleY;
            }
            set
            {
                Transform.ScaleY = value;
            }
        }
        [PropertyEditorCategory("Transform Scale")]
        [PropertyEditorDisplayName("ScaleZ")]
        [PropertyEditorDescription("ScaleZ description")]
        [Browsable(true)]
        [BranoniaPropertyIgnore]
        public float ScaleZ
        {
            get
            {
                return Transform.ScaleZ;
            }
            set
            {
                Transform.ScaleZ = value;
            }
        }

        [Browsable(false)]
        public IObjectsList ParentContainer
        {
            get
            {
                IObjectsList parent = Parent;

                if (parent == null)
                    parent = Layer;

                return parent;
            }
        }

        [Browsable(false)]
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        [PropertyEditorCategory("Visual properties")]
        [PropertyEditorDisplayName("Visible")]
        [PropertyEditorDescription("Visible description")]
        [Browsable(true)]
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                ApplyVisibility();
            }
        }

        [Browsable(false)]
        public bool GetRenderOnChildsRender()
        {
            return _renderOnChildsRender;
        }

        [Browsable(false)]
        public void SetRenderOnChildsRender(bool value)
        {
            _renderOnChildsRender = value;
        }

        /// <summary>
        /// Under a parent whose ChildsVisibility is One, showing one child hides all of its
        /// siblings. Hiding a child never affects the others.
        /// </summary>
        void ApplyVisibility()
        {
            if (Parent == null)
                return;

            if (Parent.ChildsVisibility == ChildsVisibility.All)
                return;

            if (!_visible)
                return;

            foreach (var it in Parent.Childs)
            {
                // Setting a sibling's Visible to false re-enters its setter, which returns early
                // because _visible is now false, so the hiding does not cascade.
                if (it != this)
                    it.Visible = false;
            }
        }

        [PropertyEditorCategory("Visual properties")]
        [PropertyEditorDisplayName("Locked")]
        [PropertyEditorDescription("Locked description")]
        [Browsable(true)]
        public bool Locked { get; set; }

        public float GetHighlightLevel()
        {
            return _highlightLevel;
        }

        /// <summary>
        /// The same container is never buffered twice. Only containers with RiseEvents schedule
        /// ApplyAnimation on the scene, so this needs a non-null Scene in that case.
        /// </summary>
        public void PushAnimation(AnimationContainer container)
        {
            if (_animationBuffer.Contains(container))
                return;

            _animationBuffer.Add(container);

            if (container.RiseEvents)
            {
                // Each pushed container with RiseEvents schedules its own ApplyAnimation. The
                // first run empties the buffer, so later runs return at the Count check.
                Scene.AddOneTimeAction(ApplyAnimation);
            }
        }

        /// <summary>
        /// Folds every buffered container into one result. Colours are multiplied together starting
        /// from White. Absolute containers write origin plus offset straight into Transform, and a
        /// later absolute container overwrites an earlier one. Relative offsets are summed into a
        /// fresh ObjectTransform that replaces _animationTransform. Offsets therefore do not build
        /// up across calls, and a batch with no relative container resets them. Example: relative
        /// position offsets (2,0) and (3,1) add (5,1) to the fresh transform.
        /// </summary>
        public void ApplyAnimation()
        {
            if (_animationBuffer.Count == 0)
                return;

            ObjectTransform t = new ObjectTransform();
            Color c = Color.White;
            bool changeColor = false;
            bool rise = false;

            for (int i = 0; i < _animationBuffer.Count; i++)
            {
                if (_animationBuffer[i].RiseEvents)
                    rise = true;

                ObjectTransform absolute = _animationBuffer[i].Origin;
                ObjectTransform offset = _animationBuffer[i].Offset;

                // Every container's colour enters the product, but Color is only written if at
                // least one container has ChangeColor set.
                c *= _animationBuffer[i].Color;

                if (_animationBuffer[i].IsAbsolute)
                {
                    Transform.Position = absolute.Position + offset.Position;
                    Transform.Scale = absolute.Scale + offset.Scale;
                    Transform.Pivot = absolute.Pivot + offset.Pivot;
                    Transform.Rotation = absolute.Rotation + offset.Rotation;
                }
                else
                {
                    t.Position += offset.Position;
                    t.Scale += offset.Scale;
                    t.Pivot += offset.Pivot;
                    t.Rotation += offset.Rotation;
                }

                if (_animationBuffer[i].ChangeColor)
                    changeColor = true;
            }

            // Cleared before any event is raised, so animations pushed by event handlers start a
            // new batch instead of being lost.
            _animationBuffer.Clear();

            _animationTransform = t;

            // When the colour changed and events are wanted, only RiseChanged fires. The transform
            // event fires only for batches without a colour change. A colour change without
            // RiseEvents raises nothing.
            if (changeColor)
            {
                Color = c;

                if (rise)
                {
                    RiseChanged();
                    return;
                }
            }
            else
                if (rise)
            {
                RiseTransformChanged();
            }
        }
        [Browsable(false)]
        public ObjectTransform Transform
        {
            get;
            set;
        }

        /// <summary>
        /// Own premultiplied colour times each ancestor's premultiplied colour, applied recursively
        /// up to the root.
        /// </summary>
        public Color GetFullColor()
        {
            if (Parent == null)
                return Color.Premul();

            return Color.Premul() *Parent.GetFullColor();
        }

        /// <summary>
        /// The local XY matrix times the parent's full XY matrix, recursively. Anchors and
        /// animation offsets are not included here.
        /// </summary>
        public Matrix GetFullTransformXY()
        {
            if (Parent == null)
                return Transform.ToMatrixXY();

            return Transform.ToMatrixXY() * Parent.GetFullTransformXY();
        }

        /// <summary>
        /// Own scale combined with every ancestor's full scale by multiplication. Animation scale
        /// is not included.
        /// </summary>
        public Vector GetFullScale()
        {
            if (Parent == null)
                return Transform.Scale;

            return Transform.Scale * Parent.GetFullScale();
        }

        /// <summary>
        /// Rotations add up the chain. Example: 30 under a parent with 45 gives 75.
        /// </summary>
        public float GetFullRotation()
        {
            if (Parent == null)
                return Transform.Rotation;

            return Transform.Rotation + Parent.GetFullRotation();
        }

        /// <summary>
        /// Builds the world matrix. The position is first adjusted for anchors, then animation
        /// offsets are layered on, then the result is multiplied by the parent's full transform.
        /// Passing useAnchors false keeps the stored position as is, which SetParent relies on.
        /// </summary>
        public virtual Matrix GetFullTransform(bool useAnchors = true, bool optimize = false)
        {
            Vector position = Transform.Position;
            Vector actualPosition = new Vector(position.X, Transform.Position.Y, Transform.Position.Z);

            if (HasAnchor())
            {
                if (useAnchors)
                {
                    var scene = ActualScene;

                    if (scene != null)
                    {
                        Camera cam = scene.Camera;

                        // Example with cam.Width 1280 and EtalonWidth 1024. AnchorRight adds
                        // (1280-1024)*0.5 = 128 and AnchorLeft subtracts 128. Both together scale
                        // the offset from cam.PositionX: X 100 with PositionX 0 becomes 125.
                        if (AnchorLeft && AnchorRight)
                            actualPosition.X = cam.PositionX + (actualPosition.X - cam.PositionX) * cam.Width / cam.EtalonWidth;
                        else
                            if (AnchorLeft)
                            actualPosition.X = actualPosition.X + (cam.EtalonWidth - cam.Width) * 0.5f;
                        else
                                if (AnchorRight)
                            actualPosition.X = actualPosition.X + (cam.Width - cam.EtalonWidth) * 0.5f;

                        // Bottom follows the same formula as left, and top the same as right. Both
                        // together stretch the offset from cam.PositionY by Height / EtalonHeight.
                        if (AnchorTop && AnchorBottom)
                            actualPosition.Y = cam.PositionY + (actualPosition.Y - cam.PositionY) * cam.Height / cam.EtalonHeight;
                        else
                            if (AnchorBottom)
                            actualPosition.Y = actualPosition.Y + (cam.EtalonHeight - cam.Height) * 0.5f;
                        else
                                if (AnchorTop)
                            actualPosition.Y = actualPosition.Y + (cam.Height - cam.EtalonHeight) * 0.5f;
                    }
                }
            }

            // This write changes the stored animation transform on every call, so relative Z
            // position offsets never reach the matrix.
            _animationTransform.PositionZ = 0;

            // Scale is multiplied by the animation scale, while pivot, position and rotation are
            // added.
            ObjectTransform transform = new ObjectTransform()
            {
                Pivot = Transform.Pivot + _animationTransform.Pivot,
                Scale = Transform.Scale * _animationTransform.Scale,
                Position = actualPosition + _animationTransform.Position,
                Rotation = Transform.Rotation + _animationTransform.Rotation
            };

            Matrix result;
            if (Parent == null)
                result = transform.ToMatrix();
            else
                if (Parent.OptimizeTransform && optimize)
                    result = transform.ToMatrix();
                else
                    result = transform.ToMatrix() * Parent.GetFullTransform(useAnchors, optimize);

            return result;
        }

        bool HasAnchor()
        {
            return AnchorLeft || AnchorRight || AnchorTop || AnchorBottom;
        }

        /// <summary>
        /// Moves the object under a new parent, or to the root for null, while keeping its pivot at
        /// the same world point. The old full matrix is multiplied by the inverse of the new
        /// parent's matrix, and the pivot is mapped through the result to give the new Position.
        /// Rotation and scale are left unchanged.
        /// </summary>
        public void SetParent(VisualObject parent)
        {
            Matrix full = GetFullTransform(false);

            if (parent != null)
                full = full * parent.GetFullTransform(false).Inverse();

            Vector pos = Transform.Pivot * full;

            Transform.Position = pos;
            Parent = parent;

            if (Parent != null)
            {
                // An object with a parent keeps no direct layer. Assigning null here does not run
                // GotLayer.
                Layer = null;
            }
        }

        /// <summary>
        /// Requires a non-null Package. Pre-events fire, then the object is reparented and
        /// appended, then post-events fire. SetParent only rewires Parent and Layer, so the value
        /// stays in any other Childs list it is already in.
        /// </summary>
        public void AddObject(VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Add, Package.Delegate.VisualObject.AddOrRemove);

            value.SetParent(this);
            Childs.Add(value);

            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Added, Package.Delegate.VisualObject.AddedOrRemoved);
        }

        public void InsertAfter(VisualObject position, VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Add, Package.Delegate.VisualObject.AddOrRemove);

            value.SetParent(this);
            // When position is not a child, IndexOf returns -1, so the value is inserted at index
            // 0.
            Childs.Insert(Childs.IndexOf(position) + 1, value);

            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Added, Package.Delegate.VisualObject.AddedOrRemoved);
        }

        /// <summary>
        /// When position is not a child, the value goes to the front, the same outcome as
        /// InsertAfter in that case.
        /// </summary>
        public void InsertBefore(VisualObject position, VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Add, Package.Delegate.VisualObject.AddOrRemove);

            int pos = Childs.IndexOf(position);

            if (pos < 0)
                pos = 0;

            value.SetParent(this);
            Childs.Insert(pos, value);

            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Added, Package.Delegate.VisualObject.AddedOrRemoved);
        }

        /// <summary>
        /// Both events fire even when value is not a child. The removed object keeps its Parent
        /// reference.
        /// </summary>
        public void RemoveObject(VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Remove, Package.Delegate.VisualObject.AddOrRemove);

            Childs.Remove(value);

            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Removed, Package.Delegate.VisualObject.AddedOrRemoved);
        }
        public int IndexOf(VisualObject value)
        {
            return Childs.IndexOf(value);
        }

        [Browsable(false)]
        public bool IsLocked
        {
            get
            {
                if (ParentContainer == null)
                    return false;

                return Locked || ParentContainer.IsLocked;
            }
        }
        [Browsable(false)]
        public bool IsVisible
        {
            get
            {
                if (!Enabled)
                    return false;

                if (ParentContainer == null)
                    return true;

                return Visible && ParentContainer.IsVisible;
            }
        }

        [PropertyEditorCategory("Visual properties")]
        [PropertyEditorDescription("Enabled description")]
        [PropertyEditorDisplayName("Enabled")]
        [Browsable(true)]
        public virtual bool Enabled { get; set; }

        [PropertyEditorCategory("Visual properties")]
        [PropertyEditorDisplayName("HighLighted")]
        [PropertyEditorDescription("HighLighted description")]
        [Browsable(true)]
        public bool HighLighted
        {
            get
            {
                return _highLighted;
            }
            set
            {
                _highLighted = value;
                // Raises the change event on every assignment, including unchanged values.
                RiseChanged();
            }
        }

        [Browsable(false)]
        public bool IsHighLighted
        {
            get
            {
                if (Parent != null)
                    return Parent.IsHighLighted || _highLighted;
                else
                    return _highLighted;
            }
        }

        public virtual void Load()
        {
        }

        /// <summary>
        /// The default reaction to receiving a layer is to leave the parent while keeping the world
        /// pivot position. Overrides change what layer assignment does.
        /// </summary>
        public virtual void GotLayer()
        {
            SetParent(null);
        }

        /// <summary>
        /// Shared by both constructors. It must create Transform before anything reads it. The four
        /// animation helpers are bound to this object, block interactions and keep updating while
        /// invisible. The translate, rotate and scale helpers are absolute.
        /// </summary>
        void Init()
        {
            Transform = new ObjectTransform();

            Visible = true;
            Locked = false;
            Enabled = true;

            _alphaAnimation = new AlphaAnimation()
            {
                Object = this,
                BlockInteractions = true,
                UpdateInvisible = true
            };

            _translateAnimation = new TransformAnimation()
            {
                Object = this,
                BlockInteractions = true,
                Absolute = true,
                UpdateInvisible = true
            };

            _rotateAnimation = new TransformAnimation()
            {
                Object = this,
                BlockInteractions = true,
                Absolute = true,
                UpdateInvisible = true
            };

            _scaleAnimation = new TransformAnimation()
            {
                Object = this,
                BlockInteractions = true,
                Absolute = true,
                UpdateInvisible = true
            };
        }

        /// <summary>
        /// Scene is read after the removal. Because RemoveObject on a VisualObject parent does not
        /// clear Parent, a child removed that way still finds its scene through the old parent.
        /// </summary>
        public void Remove()
        {
            if (ParentContainer != null)
                ParentContainer.RemoveObject(this);

            Scene.RemoveUpdateObject(this);
        }

        /// <summary>
        /// Layer and Parent are cleared around base.Clone and then restored, and the clone receives
        /// the same Layer and Parent. The result is null if the base clone is not a VisualObject.
        /// </summary>
        public override BasicObject Clone()
        {
            var destLayer = Layer;
            Layer = null;

            var destParent = Parent;
            Parent = null;

            var result = (base.Clone() as VisualObject);

            // Layer is restored before Parent because a non-null Layer runs GotLayer, which calls
            // SetParent(null). Doing it in the other order would wipe the restored Parent.
            Layer = destLayer;
            Parent = destParent;

            if (result == null)
                return null;

            result.Layer = Layer;
            result.Parent = Parent;

            return result;
        }

        /// <summary>
        /// The clone gets a freshly generated name and is added under the original's parent, or its
        /// layer if there is no parent. If the original has neither, the clone is returned
        /// unattached. Attaching it needs a non-null Package.
        /// </summary>
        public VisualObject AddClone()
        {
            VisualObject destParent = Parent;
            Layer destLayer = Layer;

            VisualObject result = (Clone() as VisualObject);

            if (result == null)
                return null;

            result.Name = NameGenerator.GenerateName(result.GetType());

            if (destParent != null)
                destParent.AddObject(result);
            else
                if (destLayer != null)
                    destLayer.AddObject(result);

            return result;
        }

        public override string ToString()
        {
            // Example output: "Box{Visible,Inteactive} " with a trailing space, or "Box{Hidden} "
            // for a hidden object that is not interactive.
            return Name + "{" + (IsVisible ? "Visible" : "Hidden") + (IsInteractive ? ",Inteactive" : "") + "} ";
        }

        /// <summary>
        /// Pre-order walk: this object first, then each child subtree, then this object's
        /// components. Children's components are reached through the recursion.
        /// </summary>
        public void Foreach(Action<BasicObject> action)
        {
            action(this);

            foreach (var it in Childs)
                it.Foreach(action);

            foreach (var it in Components)
                action(it);
        }

        /// <summary>
        /// Same depth-first search as FindObjectByName, but compares Id. This object's own Id is
        /// never checked.
        /// </summary>
        public VisualObject FindObjectById(string name)
        {
            foreach (var it in Childs)
            {
                if (it.Id == name)
                    return it;

                var r = it.FindObjectById(name);

                if (r != null)
                    return r;
            }

            return null;
        }
    }
}
