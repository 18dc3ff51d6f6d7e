using Branonia.Framework.Engine.Graphics.Particles;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;
using System.ComponentModel;
using System.Linq;
using Color = Branonia.Framework.Mathematics.Color;

namespace Branonia.Framework.Objects.Models.Entities
{
    #region Using Directives

    #endregion

    /// <summary>
    ///   ParticlesEmitter class.
    /// </summary>
    public class ParticlesEmitter : RenderUpdater, IResourceImageContainer
    {
        #region Private Fields

        private string _spriteImage;

        #endregion

        #region Public Properties

        private ResourceImage _image;

        [PropertyEditorCategory("Start Particles Velocity")]
        [Browsable(true)]
        public float VelocityXMin
        {
            // Each Min property reads the emitter's lower starting bound (From) and each Max
            // property reads the upper bound (To), so the editor edits the range a new particle's
            // value is drawn from.
            get { return _emitter.Starter.From.Velocity.X; }
            set { _emitter.Starter.From.Velocity.X = value; }
        }


        [PropertyEditorCategory("Start Particles Velocity")]
        [Browsable(true)]
        public float VelocityXMax
        {
            get { return _emitter.Starter.To.Velocity.X; }
            set { _emitter.Starter.To.Velocity.X = value; }
        }


        [PropertyEditorCategory("Start Particles Velocity")]
        [Browsable(true)]
        public float VelocityYMin
        {
            get { return _emitter.Starter.From.Velocity.Y; }
            set { _emitter.Starter.From.Velocity.Y = value; }
        }


        [PropertyEditorCategory("Start Particles Velocity")]
        [Browsable(true)]
        public float VelocityYMax
        {
            get { return _emitter.Starter.To.Velocity.Y; }
            set { _emitter.Starter.To.Velocity.Y = value; }
        }

        [PropertyEditorCategory("Start Particles Size")]
        [Browsable(true)]
        public float SizeXMin
        {
            get { return _emitter.Starter.From.Size.X; }
            set { _emitter.Starter.From.Size.X = value; }
        }


        [PropertyEditorCategory("Start Particles Size")]
        [Browsable(true)]
        public float SizeXMax
        {
            get { return _emitter.Starter.To.Size.X; }
            set { _emitter.Starter.To.Size.X = value; }
        }


        [PropertyEditorCategory("Start Particles Size")]
        [Browsable(true)]
        public float SizeYMin
        {
            get { return _emitter.Starter.From.Size.Y; }
            set { _emitter.Starter.From.Size.Y = value; }
        }


        [PropertyEditorCategory("Start Particles Size")]
        [Browsable(true)]
        public float SizeYMax
        {
            get { return _emitter.Starter.To.Size.Y; }
            set { _emitter.Starter.To.Size.Y = value; }
        }

        [Browsable(true)]
        [PropertyEditorCategory("Start Particles Life Time")]
        public float LifeTimeMin
        {
            get { return _emitter.Starter.From.LifeTime; }
            set { _emitter.Starter.From.LifeTime = value; }
        }


        [Browsable(true)]
        [PropertyEditorCategory("Start Particles Life Time")]
        public float LifeTimeMax
        {
            get { return _emitter.Starter.To.LifeTime; }
            set { _emitter.Starter.To.LifeTime = value; }
        }


        [Browsable(true)]
        [PropertyEditorCategory("Start Particles Life Time")]
        public float StartAgeMin
        {
            get { return _emitter.Starter.From.Age; }
            set { _emitter.Starter.From.Age = value; }
        }


        [Browsable(true)]
        [PropertyEditorCategory("Start Particles Life Time")]
        public float StartAgeMax
        {
            get { return _emitter.Starter.To.Age; }
            set { _emitter.Starter.To.Age = value; }
        }


        [Browsable(true)]
        [PropertyEditorCategory("Start Particles Acceleration")]
        public float AccelerationXMin
        {
            get { return _emitter.Starter.From.Acceleration.X; }
            set { _emitter.Starter.From.Acceleration.X = value; }
        }


        [Browsable(true)]
        [PropertyEditorCategory("Start Particles Acceleration")]
        public float AccelerationXMax
        {
            get { return _emitter.Starter.To.Acceleration.X; }
            set { _emitter.Starter.To.Acceleration.X = value; }
        }


        [PropertyEditorCategory("Start Particles Acceleration")]
        [Browsable(true)]
        public float AccelerationYMin
        {
            get { return _emitter.Starter.From.Acceleration.Y; }
            set { _emitter.Starter.From.Acceleration.Y = value; }
        }


        [PropertyEditorCategory("Start Particles Acceleration")]
        [Browsable(true)]
        public float AccelerationYMax
        {
            get { return _emitter.Starter.To.Acceleration.Y; }
            set { _emitter.Starter.To.Acceleration.Y = value; }
        }

        #endregion

        /// <summary>
        ///   Initializes a new instance of the <see cref="ParticlesEmitter" /> class.
        /// </summary>
        public ParticlesEmitter()
        {
            // The emitter starts with a unit texture square covering the whole image; these
            // corners are replaced when an image is assigned.
            _emitter.ImageLt = new Vector(0, 0);
            _emitter.ImageLb = new Vector(1, 0);
            _emitter.ImageRb = new Vector(1, 1);
            _emitter.ImageRt = new Vector(0, 1);
            // Starting here lets the emitter run before the object is attached to a layer or
            // loaded; GotLayer and Load start it again.
            _emitter.Start();
        }

        public Emitter GetEmitter()
        {
            return _emitter;
        }

        /// <summary>
        /// Defaults to 100 particles; the value reaches the emitter only through Update, and only
        /// in play mode.
        /// </summary>
        private int _particlesCount = 100;

        public int ParticlesCount
        {
            get { return _particlesCount; }
            set { _particlesCount = value; }
        }

        #region Methods

        /// <summary>
        ///   Gots the layer.
        /// </summary>
        public override void GotLayer()
        {
            base.GotLayer();

            // The emitter is restarted and the object is registered for updates whenever it gets a
            // layer, because Update is what keeps the emitter's color and count current and steps
            // its particles.
            _emitter.Start();

            Scene.AddUpdateObject(this);
        }

        /// <summary>
        /// The emitter is created together with the object and is never replaced, so the reference
        /// from GetEmitter stays valid for the object's lifetime.
        /// </summary>
        private readonly Emitter _emitter = new Emitter();

        /// <summary>
        ///   Loads this instance.
        /// </summary>
        public override void Load()
        {
            base.Load();

            _emitter.Start();

            Scene.AddUpdateObject(this);
        }

        /// <summary>
        ///   Updates the specified time.
        /// </summary>
        /// <param name = "time">The time.</param>
        public override void Update(float time)
        {
            // Outside play mode, color and count edits are not pushed to the emitter.
            if (!Package.PlayMode)
                return;

            // Color and count are copied on every update, so a change to either property shows up
            // on the next tick. The emitter then moves its particles on, and the change renders
            // them again.
            _emitter.Color = Color;
            _emitter.Count = ParticlesCount;
            _emitter.Update(time);
            RiseChanged();
        }

        #endregion

        /// <summary>
        ///   Gets or sets the name of the sprite image.
        /// </summary>
        /// <value>The name of the sprite image.</value>
        [Browsable(true)]
        [TypeConverter(typeof(ConverterSpriteImage))]
        [PropertyEditorCategory("Resources")]
        public string SpriteImage
        {
            get { return _spriteImage; }
            set
            {
                _spriteImage = value;
                // The component whose Name equals the new image name is looked up; if it
                // implements ISpriteModifier, it is applied to this object. If no component
                // matches, only the name is stored.
                var modifier =
                    Components.FirstOrDefault(c => c.Name == _spriteImage)
                    as ISpriteModifier;
                if (modifier != null)
                    modifier.Modify(this);
            }
        }

        /// <summary>
        ///   Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        [Browsable(false)]
        public ResourceImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                // Setting null clears the image but leaves the emitter's texture corners as they
                // were.
                if (_image == null)
                    return;
                // ApplyFrame fills the Image* corner properties, so the emitter corners must be
                // copied after this call and not before it.
                _image.ApplyFrame(this);

                _emitter.ImageLt = ImageLeftTop;
                _emitter.ImageLb = ImageLeftBottom;
                _emitter.ImageRt = ImageRightTop;
                _emitter.ImageRb = ImageRightBottom;
            }
        }

        #region IResourceImageContainer Members

        /// <summary>
        ///   Gets or sets the left top.
        /// </summary>
        /// <value>The left top.</value>
        [Browsable(false)]
        public Vector LeftTop { get; set; }

        /// <summary>
        ///   Gets or sets the right top.
        /// </summary>
        /// <value>The right top.</value>
        [Browsable(false)]
        public Vector RightTop { get; set; }

        /// <summary>
        ///   Gets or sets the left bottom.
        /// </summary>
        /// <value>The left bottom.</value>
        [Browsable(false)]
        public Vector LeftBottom { get; set; }

        /// <summary>
        ///   Gets or sets the right bottom.
        /// </summary>
        /// <value>The right bottom.</value>
        [Browsable(false)]
        public Vector RightBottom { get; set; }

        /// <summary>
        ///   Gets or sets the image left top.
        /// </summary>
        /// <value>The image left top.</value>
        [Browsable(false)]
        public Vector ImageLeftTop { get; set; }

        /// <summary>
        ///   Gets or sets the image right top.
        /// </summary>
        /// <value>The image right top.</value>
        [Browsable(false)]
        public Vector ImageRightTop { get; set; }

        /// <summary>
        ///   Gets or sets the image left bottom.
        /// </summary>
        /// <value>The image left bottom.</value>
        [Browsable(false)]
        public Vector ImageLeftBottom { get; set; }

        /// <summary>
        ///   Gets or sets the image right bottom.
        /// </summary>
        /// <value>The image right bottom.</value>
        [Browsable(false)]
        public Vector ImageRightBottom { get; set; }

        #endregion

        private readonly PolygonCollider _collider = new PolygonCollider();

        /// <summary>
        /// The collider is created empty and UpdateCollider does nothing, so it never gets any
        /// vertices.
        /// </summary>
        protected override Collider GetCollider()
        {
            return _collider;
        }

        public override void UpdateCollider()
        {
        }
        public override void OnRemoveResource(Resource resource)
        {
            // Only the exact instance held as Image is affected, which is why the comparison is by
            // reference. Removing it clears the image.
            if (ReferenceEquals(resource, Image))
                Image = null;
        }

        public override void OnUpdateResource(Resource resource)
        {
            // The same instance reloaded is assigned again so its frame and texture corners are
            // reapplied.
            if (ReferenceEquals(resource, Image))
                Image = resource as ResourceImage;
        }

        public override void UpdateRender(Engine.Graphics.IRenderEngine renderEngine)
        {
            // The emitter's quads are local to the object, so the object's transform goes with
            // them; the bounds are the particles' centres, moved by that transform.
            var transform = GetFullTransform(true, false);
            Tranfsorms = new[] { transform };
            SetSpriteBatchedVertices(_emitter.RenderData);
            SetSpriteBatchedTexture(Image == null ? null : renderEngine.GetTexture(Image.ResourceFile, ActualScene is Scenes.SplashScene));
            UpdateRenderQueue();
            var min = Matrix.TransformOrtho(_emitter.Bounds.Min, transform);
            var max = Matrix.TransformOrtho(_emitter.Bounds.Max, transform);
            SetBounds((min + max) * 0.5f, (max - min).GetLength() * 0.5f);
        }
    }
}
