/*
 * A textured quad whose four corners are kept in local space, with four matching texture
 * coordinates, and whose polygon collider is rebuilt from the transformed corners on every change.
 * Assigning an image can size the quad and its texture rectangle from the image's frame data
 * through ApplyFrame, which ApplySize and ApplyTexture carry out. Editors move the corners through
 * GetVertexes and SetVertexes in world space, converting with the full transform and its inverse.
 * For rendering, either the engine applies the transform by index or the corners are transformed
 * on the CPU first.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Rendering;
using Branonia.Framework.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Color = Branonia.Framework.Mathematics.Color;

namespace Branonia.Framework.Objects.Models.Entities
{
    #region Using Directives

    #endregion

    /// <summary>
    ///   SpriteItem class.
    /// </summary>
    public class SpriteItem : RenderUpdater, IEditablePolyline, IEditableVertices, IResourceImageContainer
    {
        #region Private Fields

        private string _spriteImage;

        #endregion

        #region Public Fields

        /// <summary>
        /// When true, assigning a non-null Image resets both the quad corners and the texture
        /// coordinates from the image; when false the current geometry is kept.
        /// </summary>
        public bool ImageSized = true;

        #endregion

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref = "SpriteItem" /> class.
        /// </summary>
        public SpriteItem()
        {
            Init();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "SpriteItem" /> class.
        /// </summary>
        /// <param name = "layer">The layer.</param>
        /// <param name = "name">The name.</param>
        public SpriteItem(Layer layer, string name)
            : base(layer, name)
        {
            Init();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "SpriteItem" /> class.
        /// </summary>
        /// <param name = "layer">The layer.</param>
        /// <param name = "name">The name.</param>
        /// <param name = "transform">The transform.</param>
        public SpriteItem(Layer layer, string name, ObjectTransform transform) : this(layer, name)
        {
            // The default quad is 100 by 100, centred on the origin.
            Transform = transform;
            LeftTop = new Vector(-50, 50);
            RightTop = new Vector(50, 50);
            LeftBottom = new Vector(-50, -50);
            RightBottom = new Vector(50, -50);
            Init();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "SpriteItem" /> class.
        /// </summary>
        /// <param name = "layer">The layer.</param>
        /// <param name = "name">The name.</param>
        /// <param name = "resourceImage">The image.</param>
        /// <param name = "transform">The transform.</param>
        public SpriteItem(Layer layer, string name, ResourceImage resourceImage, ObjectTransform transform) : this(layer, name, transform)
        {
            // Assigned after the transform constructor, so with ImageSized the image's frame
            // replaces the default ±50 corners.
            Image = resourceImage;
            Init();
        }

        private readonly PolygonCollider _collider = new PolygonCollider();
        internal FrameAnimation ActualFrameAnimation;

        protected override Collider GetCollider()
        {
            return _collider;
        }

        /// <summary>
        /// Corners go in the order LT, RT, RB, LB so the polygon follows the quad's edges rather
        /// than crossing its diagonal.
        /// </summary>
        public override void UpdateCollider()
        {
            var transform = GetFullTransform(true, false);
            var vertices = new[]
                               {
                                   LeftTop*transform,
                                   RightTop*transform,
                                   RightBottom*transform,
                                   LeftBottom*transform,
                               };
            _collider.SetVertexes(vertices);
        }

        /// <summary>
        /// The collider is refreshed after the base change notification, so any change to the
        /// transform or corners is reflected in hit tests.
        /// </summary>
        public override void RiseChanged()
        {
            base.RiseChanged();
            UpdateCollider();
        }

        /// <summary>
        ///   Gets or sets the name of the sprite image.
        /// </summary>
        /// <value>The name of the sprite image.</value>
        [PropertyEditorDisplayName("SpriteImage")]
        [Browsable(true)]
        [PropertyEditorDescription("SpriteImage description")]
        [TypeConverter(typeof (ConverterSpriteImage))]
        [PropertyEditorCategory("Resources")]
        public string SpriteImage
        {
            get { return _spriteImage; }
            set
            {
                _spriteImage = value;
                // A name that matches no component, or one that is not an ISpriteModifier, is only
                // stored and has no effect on the sprite.
                var modifier = Components.FirstOrDefault(c => c.Name == _spriteImage) as ISpriteModifier;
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

                // A null image only clears the reference; corners and texture coordinates keep
                // their last values.
                if (_image == null)
                    return;

                if (ImageSized)
                    ApplyFrame();
            }
        }

        private ResourceImage _image;

        /// <summary>
        /// Y grows upward here, so the bottom edge is y minus the height: x -10, y 20, sx 40, sy 30
        /// give LT (-10,20), RT (30,20), LB (-10,-10), RB (30,-10).
        /// </summary>
        public void ApplySize(float x, float y, float sx, float sy)
        {
            LeftTop = new Vector(x, y);
            RightTop = new Vector(x + sx, y);
            LeftBottom = new Vector(x, y - sy);
            RightBottom = new Vector(x + sx, y - sy);
        }

        /// <summary>
        /// Texture Y grows downward, the opposite of ApplySize: y 0.25 and sy 0.5 put the top edge
        /// at 0.25 and the bottom at 0.75.
        /// </summary>
        public void ApplyTexture(float x, float y, float sx, float sy)
        {
            ImageLeftTop = new Vector(x, y);
            ImageRightTop = new Vector(x + sx, y);
            ImageLeftBottom = new Vector(x, y + sy);
            ImageRightBottom = new Vector(x + sx, y + sy);
        }

        /// <summary>
        /// Needs a non-null Image, since its fields are read directly.
        /// </summary>
        public void ApplyFrame()
        {
            var image = Image;
            // With a zero numerator these inset terms add nothing for a non-zero source size, so
            // the texture rectangle starts at PositionX and PositionY and spans sizeX by sizeY.
            var itemTextureOffsetX = 0 / (float)image.SourceWidth;
            var itemTextureOffsetY = 0 / (float)image.SourceHeight;
            var frameSizeX = image.FrameSizeX;
            // A zero frame size falls back to the full source size in pixels, e.g. FrameSizeX 0
            // with SourceWidth 128 gives a quad 128 wide.
            if (MathF.Equal(frameSizeX, 0))
                frameSizeX = image.SourceWidth;
            var frameSizeY = image.FrameSizeY;
            if (MathF.Equal(frameSizeY, 0))
                frameSizeY = image.SourceHeight;

            // A zero SizeX or SizeY falls back to 1, which spans the whole texture range on that
            // axis.
            var sizeX = image.SizeX;
            if (MathF.Equal(sizeX, 0))
                sizeX = 1;
            var sizeY = image.SizeY;
            if (MathF.Equal(sizeY, 0))
                sizeY = 1;

            ApplySize(image.OffsetX, image.OffsetY, frameSizeX, frameSizeY);
            ApplyTexture(
                image.PositionX + itemTextureOffsetX,
                image.PositionY + itemTextureOffsetX,
                sizeX - (itemTextureOffsetX * 2),
                sizeY - (itemTextureOffsetY * 2));
        }

        public void ApplyImage()
        {
        }

        [PropertyEditorCategory("Sprite points")]
        [Browsable(false)]
        public Vector LeftTop { get; set; }

        [Browsable(false)]
        [PropertyEditorCategory("Sprite points")]
        public Vector RightTop { get; set; }

        [PropertyEditorCategory("Sprite points")]
        [Browsable(false)]
        public Vector LeftBottom { get; set; }

        [PropertyEditorCategory("Sprite points")]
        [Browsable(false)]
        public Vector RightBottom { get; set; }

        [Browsable(false)]
        [PropertyEditorCategory("ResourceImage points")]
        public Vector ImageLeftTop { get; set; }

        [PropertyEditorCategory("ResourceImage points")]
        [Browsable(false)]
        public Vector ImageRightTop { get; set; }

        [Browsable(false)]
        [PropertyEditorCategory("ResourceImage points")]
        public Vector ImageLeftBottom { get; set; }

        [Browsable(false)]
        [PropertyEditorCategory("ResourceImage points")]
        public Vector ImageRightBottom { get; set; }

        /// <summary>
        /// Order is LT, RT, LB, RB, which differs from GetVertexes; SetBoundVertexes reads the same
        /// order.
        /// </summary>
        public Vector[] GetBoundVertexes()
        {
            return new[]
                       {
                           LeftTop, RightTop, LeftBottom, RightBottom,
                       };
        }

        /// <summary>
        /// Expects at least four entries in the order GetBoundVertexes returns; the values are
        /// stored as given, with no transform.
        /// </summary>
        public void SetBoundVertexes(Vector[] value)
        {
            LeftTop = value[0];
            RightTop = value[1];
            LeftBottom = value[2];
            RightBottom = value[3];
        }

        /// <summary>
        /// Identity comparison, so only the exact instance held by this sprite is cleared.
        /// </summary>
        public override void OnRemoveResource(Resource resource)
        {
            if (ReferenceEquals(resource, Image))
                Image = null;
        }

        /// <summary>
        /// A replacement of another type becomes null through the cast; otherwise reassigning
        /// reruns ApplyFrame when ImageSized is set.
        /// </summary>
        public override void OnUpdateResource(Resource resource)
        {
            if (ReferenceEquals(resource, Image))
                Image = resource as ResourceImage;
        }

        private void Init()
        {
            Color = Color.White;
        }

        /// <summary>
        /// Corners are returned in world space in the order LT, LB, RB, RT, going round the quad.
        /// </summary>
        public Vector[] GetVertexes()
        {
            var fullTransform = GetFullTransform(true, false);
            return new[]
                       {
                           LeftTop*fullTransform,
                           LeftBottom*fullTransform,
                           RightBottom*fullTransform,
                           RightTop*fullTransform,
                       };
        }

        /// <summary>
        /// Expects the order GetVertexes returns; world positions are mapped back through the
        /// inverse transform so stored corners stay local. If the transform is a translation by
        /// (5,0), world (5,0) is stored as local (0,0).
        /// </summary>
        public void SetVertexes(Vector[] value)
        {
            var fullTransform = GetFullTransform(true, false).Inverse();
            LeftTop = value[0]*fullTransform;
            LeftBottom = value[1]*fullTransform;
            RightBottom = value[2]*fullTransform;
            RightTop = value[3]*fullTransform;
        }

#region IResourceImageContainer Members

#endregion

        public override IEnumerable<Resource> GetResources()
        {
            // The field itself may be swapped for the package's current instance before it is
            // listed; the list holds null when no image is set.
            Resource.Renew(ref _image, Package);

            return new List<Resource>(base.GetResources())
                       {
                           _image,
                       };
        }

        public override void UpdateRender(IRenderEngine renderEngine)
        {
            var transform = GetFullTransform(true, false);
            var highLight = IsHighLighted;
            var parentTransformIndex = GetParentTransformIndex();
            var itemColor = GetFullColor().Value;

            // A positive TransformIndex means the engine applies the transform, so raw local
            // corners are sent. Otherwise the corners are transformed here with TransformOrtho.
            // Both branches send vertices in the order LB, LT, RT, RB.
            if (TransformIndex > 0)
            {
                var vertices = new[]
                                   {
                                       new SpriteBatchedVertex(LeftBottom, itemColor, ImageLeftBottom, highLight, parentTransformIndex),
                                       new SpriteBatchedVertex(LeftTop, itemColor, ImageLeftTop, highLight, parentTransformIndex),
                                       new SpriteBatchedVertex(RightTop, itemColor, ImageRightTop, highLight, parentTransformIndex),
                                       new SpriteBatchedVertex(RightBottom, itemColor, ImageRightBottom, highLight, parentTransformIndex),
                                   };
                SetSpriteBatch(
                    vertices,
                    Image == null ? null : renderEngine.GetTexture(Image.ResourceFile, ActualScene is Scenes.SplashScene));
            }
            else
            {
                var vertices = new[]
                                   {
                                       new SpriteBatchedVertex(Matrix.TransformOrtho(LeftBottom, transform), itemColor, ImageLeftBottom, highLight, parentTransformIndex),
                                       new SpriteBatchedVertex(Matrix.TransformOrtho(LeftTop, transform), itemColor, ImageLeftTop, highLight, parentTransformIndex),
                                       new SpriteBatchedVertex(Matrix.TransformOrtho(RightTop, transform), itemColor, ImageRightTop, highLight, parentTransformIndex),
                                       new SpriteBatchedVertex(Matrix.TransformOrtho(RightBottom, transform), itemColor, ImageRightBottom, highLight, parentTransformIndex),
                                   };
                // With no image the batch gets a null texture.
                SetSpriteBatch(
                    vertices,
                    Image == null ? null : renderEngine.GetTexture(Image.ResourceFile, ActualScene is Scenes.SplashScene));
            }
        }
    }
}
