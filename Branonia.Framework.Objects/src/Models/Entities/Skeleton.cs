/*
 * Holds a skeleton-animated model as a list of sprite parts and animations, driven by an
 * ISkeletonModelAdapter that loads the skeleton resource and applies it to this object. The
 * resource and the adapter may be set in either order: the SkeletonResource setter and
 * SetAdapter(object) each run Load then Apply only once the other half is present. An idle
 * animation, chosen by component name, is started on Load, on adapter assignment and on a name
 * change while in a scene, and only in play mode. UpdateRender draws nothing until batch items and
 * internal bounds have been supplied.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Branonia.Framework.Objects.Models.Entities
{
    #region Using Directives

    #endregion

    /// <summary>
    ///   Skeleton class.
    /// </summary>
    public class Skeleton : RenderUpdater, IAdaptive
    {
        #region Private Fields

        /// <summary>
        /// Each sprite part's collider becomes a sub-collider of this object's compound collider in
        /// UpdateCollider.
        /// </summary>
        private readonly List<SpriteItem> _sprites = new List<SpriteItem>();
        private readonly List<SkeletonAnimation> _animations = new List<SkeletonAnimation>();

        #endregion

        internal SkeletonAnimation ActualSkeletalAnimation
        {
            get { return _actualSkeletalAnimation; }
            set { _actualSkeletalAnimation = value; }
        }

        /// <summary>
        /// The value is a component name that GetIdle resolves each time it is needed, so renaming
        /// or removing that component silently disables the idle loop.
        /// </summary>
        [PropertyEditorDescription("IdleAnimation description")]
        [Browsable(true)]
        [TypeConverter(typeof(ConverterSkeletonAnimation))]
        [PropertyEditorCategory("Skeleton")]
        [PropertyEditorDisplayName("IdleAnimation")]
        public string IdleAnimation
        {
            get { return _idleAnimation; }
            set
            {
                // The old idle is stopped before the name changes because StopIdle finds its
                // animation through the current name; afterwards the same lookup finds the new
                // one. Outside a scene only the name is stored.
                if (Scene != null)
                    StopIdle();
                _idleAnimation = value;
                if (Scene != null)
                    StartIdle();
            }
        }

        /// <summary>
        /// Matches on both type and name, so a non-animation component that shares the idle name is
        /// ignored and the result is null.
        /// </summary>
        public SkeletonAnimation GetIdle()
        {
            return
                Components.FirstOrDefault(c => c is SkeletonAnimation && c.Name == _idleAnimation)
                as SkeletonAnimation;
        }

        /// <summary>
        /// Sets Circled on the idle animation and starts it, but does nothing in edit mode or when
        /// no idle is found. An animation without an adapter keeps Circled set but is not started.
        /// </summary>
        public void StartIdle()
        {
            var idle = GetIdle();
            if (idle == null)
                return;

            if (!Package.PlayMode)
                return;

            idle.Circled = true;
            if (idle.Adapter != null)
                idle.StartAsync();
        }

        /// <summary>
        /// Stops the idle only if it is currently running; like StartIdle it is a no-op outside
        /// play mode.
        /// </summary>
        public void StopIdle()
        {
            var idle = GetIdle();
            if (idle == null)
                return;

            if (!Package.PlayMode)
                return;

            if (idle.Executing)
                idle.Stop();
        }

        /// <summary>
        ///   Gets the Sprites.
        /// </summary>
        /// <value>The Sprites.</value>
        [Browsable(false)]
        public List<SpriteItem> Sprites
        {
            get { return _sprites; }
        }

        /// <summary>
        ///   Gets the Animations.
        /// </summary>
        /// <value>The animations.</value>
        [Browsable(false)]
        public List<SkeletonAnimation> Animations
        {
            get { return _animations; }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "Skeleton" /> class.
        /// </summary>
        public Skeleton()
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "Skeleton" /> class.
        /// </summary>
        /// <param name = "layer">The layer.</param>
        /// <param name = "name">The name.</param>
        public Skeleton(Layer layer, string name)
            : base(layer, name)
        {
        }

        /// <summary>
        ///   Gets or sets the skeleton resource.
        /// </summary>
        /// <value>The skeleton resource.</value>
        [Browsable(true)]
        [PropertyEditorDescription("SkeletonResource description")]
        [PropertyEditorCategory("Skeleton")]
        [PropertyEditorDisplayName("SkeletonResource")]
        public ResourceSkeletonAnimation SkeletonResource
        {
            get { return _skeletonResource; }
            // Clearing the resource to null still reaches Load and Apply when an adapter is set,
            // so the adapter sees the null.
            set
            {
                _skeletonResource = value;
                if (_adapter == null) return;

                _adapter.Load(_skeletonResource);
                _adapter.Apply(this);
            }
        }

        /// <summary>
        ///   Sets the adapter.
        /// </summary>
        /// <param name = "adapter">The adapter.</param>
        public void SetAdapter(ISkeletonModelAdapter adapter)
        {
            // Only stores the adapter; unlike the object overload it neither loads the resource
            // nor starts the idle.
            _adapter = adapter;
        }

        /// <summary>
        ///   Gets the skeleton adapter.
        /// </summary>
        /// <returns></returns>
        public ISkeletonModelAdapter GetSkeletonAdapter()
        {
            return _adapter;
        }

        /// <summary>
        ///   Gets the adapter.
        /// </summary>
        /// <returns></returns>
        public object GetAdapter()
        {
            return _adapter;
        }

        /// <summary>
        ///   Sets the adapter.
        /// </summary>
        /// <param name = "adapter">The adapter.</param>
        public void SetAdapter(object adapter)
        {
            // Input that is not an ISkeletonModelAdapter leaves the current adapter in place, yet
            // StartIdle still runs. With no resource yet, the early return skips StartIdle as
            // well.
            var modelAdapter = adapter as ISkeletonModelAdapter;
            if (modelAdapter != null)
            {
                SetAdapter(modelAdapter);
                if (_adapter != null)
                {
                    if (_skeletonResource == null) return;
                    _adapter.Load(_skeletonResource);
                    _adapter.Apply(this);
                }
            }
            StartIdle();
        }

        private readonly CompoundCollider _collider = new CompoundCollider();

        /// <summary>
        /// Read by UpdateRender together with Textures, which is indexed in step with it, so
        /// Textures must hold at least as many entries.
        /// </summary>
        internal Engine.Graphics.GeometryTree.BatchItem[] SkeletonBatchItems;

        internal ResourceImage[] Textures;
        internal SpriteBatchedVertex[] Vertices;
        internal ushort[] Indicies;
        private string _idleAnimation;
        internal ResourceImage Texture;

        protected override Collider GetCollider()
        {
            return _collider;
        }

        /// <summary>
        /// Rebuilds the sub-collider list from scratch so it stays in step with the current
        /// sprites; each sprite collider is added first and then refreshed from that sprite's
        /// transformed corners.
        /// </summary>
        public override void UpdateCollider()
        {
            _collider.SubColliders.Clear();
            foreach (SpriteItem spriteItem in _sprites)
            {
                _collider.SubColliders.Add(spriteItem.Collider);
                spriteItem.UpdateCollider();
            }
        }

        public override void OnRemoveResource(Resource resource)
        {
            if (ReferenceEquals(resource, SkeletonResource))
                SkeletonResource = null;
        }

        public override void OnUpdateResource(Resource resource)
        {
            if (ReferenceEquals(resource, SkeletonResource))
                SkeletonResource = resource as ResourceSkeletonAnimation;
        }

        public override void Load()
        {
            base.Load();
            StartIdle();
        }

        /// <summary>
        /// Renew may swap the field for the package's current instance before it is listed; the
        /// list can contain null when no resource is set.
        /// </summary>
        public override IEnumerable<Resource> GetResources()
        {
            Resource.Renew(ref _skeletonResource, Package);

            return new List<Resource>(base.GetResources())
                       {
                           SkeletonResource,
                       };
        }

        private Bounds _internalBounds;
        private ISkeletonModelAdapter _adapter;
        private ResourceSkeletonAnimation _skeletonResource;

        /// <summary>
        /// Both guards keep the object undrawn until internal bounds and batch items exist.
        /// </summary>
        public override void UpdateRender(IRenderEngine renderEngine)
        {
            if (_internalBounds == null)
                return;

            if (SkeletonBatchItems == null)
                return;


            var finalTransform = GetFullTransform(true, false);
            // The bounds become a circle: the centre is the midpoint of the transformed corners
            // and the radius half the diagonal; for min (0,0) and max (6,8) that is centre (3,4),
            // radius 5.
            var min = Matrix.TransformOrtho(_internalBounds.Min, finalTransform);
            var max = Matrix.TransformOrtho(_internalBounds.Max, finalTransform);
            SetBounds((min + max)*0.5f,
                         (max - min).GetLength()*0.5f);

            // Every vertex is stamped with the parent transform index and a highlight level of 1
            // or 0, so highlighting applies to the whole skeleton at once.
            var transform = GetParentTransformIndex();
            var highLight = IsHighLighted ? 1.0f : 0.0f;

            Tranfsorms = new[] {finalTransform};
            SetSpriteBatchItems(SkeletonBatchItems);
            for (var i = 0; i < SkeletonBatchItems.Length;i++ )
            {
                // Hidden items keep whatever texture and vertex values they had before.
                if (SkeletonBatchItems[i].Visible)
                {
                    SkeletonBatchItems[i].Texture =
                        renderEngine.GetTexture(
                            Textures[i].ResourceFile,
                            ActualScene is SplashScene);

                    for (var j = 0; j < SkeletonBatchItems[i].Vertices.Length; j++)
                    {
                        SkeletonBatchItems[i].Vertices[j].HighlightLevel = highLight;
                        SkeletonBatchItems[i].Vertices[j].TransformIndex = transform;
                    }
                }
            }
        }

        public void SetInternalBounds(Bounds bounds)
        {
            _internalBounds = bounds;
        }

        SkeletonAnimation _actualSkeletalAnimation;
    }
}
