/*
 * A text entity that lays out a string with a bitmap font and turns that layout into textured
 * sprite batches. Each property setter and Load call Apply, which discards the cached FontString
 * and rebuilds it through the font's BuildHtml. UpdateRender reads that cached layout, moves every
 * glyph vertex through the object's full transform, and builds one batch item per glyph while
 * growing the render bounds. UpdateCollider takes the same layout bounds to shape a polygon
 * collider. Without a font or with null text the layout stays null, and a small placeholder quad
 * is drawn instead.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Rendering;
using Bounds = Branonia.Framework.Mathematics.Geometry.Bounds;

namespace Branonia.Framework.Objects.Models.Entities
{
	public class TextItem : RenderUpdater
	{
	    /// <summary>
	    /// Starts as "Text"; setting null makes Apply leave the layout null, which shows the
	    /// placeholder quad.
	    /// </summary>
	    private string _text = "Text";
        private ResourceBmFont _font;
	    public Vector Min;
	    public Vector Max;
	    /// <summary>
	    /// Cached layout; null until Apply succeeds, and set back to null whenever Apply runs
	    /// without a font or text.
	    /// </summary>
	    private FontString _fontString;
	    /// <summary>
	    /// Defaults passed to BuildHtml as the line height (30) and the line width limit (1024).
	    /// </summary>
	    private float _lineHeight = 30;
	    private float _lineWidth = 1024;
        
		/// <summary>
		/// One collider for the item's lifetime; UpdateCollider only replaces its vertices.
		/// </summary>
		private readonly PolygonCollider _collider = new PolygonCollider();
		/// <summary>
		/// Apply resets this and Indices to null, but only when it goes on to rebuild the layout.
		/// </summary>
		internal RenderVertex[] Vertices;
	    internal ushort[] Indices;
        private float _spacing;

        #region Properties

		/// <summary>
		/// Расстояние между буквами
		/// </summary>
		[PropertyEditorDisplayName("Spacing")]
		[PropertyEditorDescription("Spacing description")]
		[PropertyEditorCategory("Text")]
		[Browsable(true)]
		public float Spacing
		{
			get { return _spacing; }
			set
			{
				_spacing = value;
			    // Every assignment rebuilds the layout, even when the value is unchanged.
			    Apply();
			}
		}

        /// <summary>
        /// Шрифт
        /// </summary>
        [PropertyEditorDisplayName("Font")]
        [PropertyEditorDescription("Font description")]
        [PropertyEditorCategory("Text")]
        [Browsable(true)]
        public ResourceBmFont Font
        {
            get { return _font; }
            set
            {
                _font = value;
                Apply();
            }
        }

        /// <summary>
        /// Текст
        /// </summary>
        [PropertyEditorDescription("Text description")]
        [PropertyEditorDisplayName("Text")]
        [Browsable(true)]
        [PropertyEditorCategory("Text")]
        [Editor(typeof(EditorHtml), typeof(UITypeEditor))]
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                Apply();
            }
        }

        /// <summary>
        /// Гланя ширина строки
        /// </summary>
        [PropertyEditorDisplayName("LineWidth")]
        [Browsable(true)]
        [PropertyEditorCategory("Text")]
        [PropertyEditorDescription("LineWidth description")]
        public float LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                Apply();
            }
        }

	    /// <summary>
	    /// Высота строки
	    /// </summary>
	    [PropertyEditorDescription("LineHeight description")]
	    [PropertyEditorCategory("Text")]
	    [Browsable(true)]
	    [PropertyEditorDisplayName("LineHeight")]
	    public float LineHeight
	    {
	        get { return _lineHeight; }
	        set
	        {
	            _lineHeight = value;
                Apply();
	        }
	    }
        #endregion
        #region Methods

        public FontString GetFontString()
		{
			return _fontString;
		}

	    public void Apply()
        {
            // Cleared first so an early return leaves no stale layout; UpdateRender then draws the
            // placeholder.
            _fontString = null;
            if (_font == null)
                return;
            if (_text == null)
                return;
            // Reached only with both font and text present, so an early return above leaves
            // Vertices and Indices as they were.
            Vertices = null;
            Indices = null;
	        _fontString = _font.BuildHtml(Text, LineWidth, LineHeight, Spacing);
	    }

	    protected override Collider GetCollider()
	    {
	        return _collider;
	    }

	    public override void UpdateCollider()
	    {

	        // With no layout or invalid bounds the collider keeps whatever vertices it had before.
	        if (_fontString == null) return;
	        if (!_fontString.Bounds.IsValid()) return;

	        Matrix matrix = GetFullTransform();
	        // The corners of the layout bounds, moved into scene space by the full transform,
	        // become the collider polygon.
	        Vector[] vectors = Bounds.CreateVertices(_fontString.Bounds);

	        vectors = matrix.TransformVectors(vectors);
	        _collider.SetVertexes(vectors);

	        return;

	    }

	    public override void Load()
		{
            Apply();
		}


        public override void OnRemoveResource(Resource resource)
        {
        }

        public override void OnUpdateResource(Resource resource)
	    {
        }

        public override IEnumerable<Resource> GetResources()
        {
            // Swaps _font for the package's resource found at the same full path, if there is one;
            // a null font or package leaves it as it is.
            Resource.Renew(ref _font, Package);
            return new List<Resource>(base.GetResources()) {Font};
        }


        public override void UpdateRender(IRenderEngine renderEngine)
        {
            FontString fs = GetFontString();

            if (fs == null)
            {
                // Placeholder quad of 20 by 20 centred on the position: at (100, 50) the corners
                // are (110, 60), (90, 60), (90, 40) and (110, 40).
                SetSpriteBatch(new[]
                {
                    new SpriteBatchedVertex(Transform.Position - new Vector(-10, -10), uint.MaxValue, 0, 0, false),
                    new SpriteBatchedVertex(Transform.Position - new Vector(10, -10), uint.MaxValue, 0, 0, false),
                    new SpriteBatchedVertex(Transform.Position - new Vector(10, 10), uint.MaxValue, 0, 0, false),
                    new SpriteBatchedVertex(Transform.Position - new Vector(-10, 10), uint.MaxValue, 0, 0, false),
                }, null);
                return;
            }

            // An empty layout replaces the previous batch with a hidden, empty one, with no bounds.
            if (fs.Chars.Count == 0)
            {
                SetSpriteBatchItems(new[] { new Engine.Graphics.GeometryTree.BatchItem { Visible = false } });
                SetSpriteBatch(new SpriteBatchedVertex[0], null);
                return;
            }

            // Every batch item below is bound to the texture of the first glyph's image.
            ResourceImage image = fs.Chars[0].Image;

            Matrix m = GetFullTransform();

            // One batch item per glyph; the item at index i holds glyph i.
            SetSpriteBatchItems(new Engine.Graphics.GeometryTree.BatchItem[fs.Chars.Count]);

            // The second argument is true only when the actual scene is a SplashScene.
            Texture texture = renderEngine.GetTexture(image.ResourceFile, ActualScene is Scenes.SplashScene);
            bool highlighted = IsHighLighted;

            Bounds bounds = new Bounds();

            Color objectColor = GetFullColor();

            for (int i = 0; i < fs.Chars.Count; i++)
            {
                FontStringChar fontStringChar = fs.Chars[i];
                BatchItems[i] = new Engine.Graphics.GeometryTree.BatchItem
                {
                    AdditiveBlend = AdditiveBlend,
                    Texture = texture,
                    Visible = IsVisible,
                    Vertices = new SpriteBatchedVertex[fontStringChar.PositionVertices.Length]
                };

                for (int j = 0; j < fontStringChar.PositionVertices.Length; j++)
                {
                    // Writes Z = 0 into the layout's own vertex array before transforming it.
                    fontStringChar.PositionVertices[j].Z = 0;
                    // The glyph colour is multiplied by the object's full colour; the texture
                    // coordinates come from the matching glyph vertex.
                    BatchItems[i].Vertices[j] =
                        new SpriteBatchedVertex(
                            Matrix.TransformOrtho(fontStringChar.PositionVertices[j], m),

                            (fontStringChar.Color*objectColor).Value,
                            fontStringChar.TextureVertices[j].X,
                            fontStringChar.TextureVertices[j].Y, highlighted);

                    // Bounds grow by transformed positions, so they share the space of the
                    // rendered vertices.
                    bounds.Test(BatchItems[i].Vertices[j].Position);

                }
            }
            // Bounds are set before the render queue is updated.
            SetBounds(bounds);
            UpdateRenderQueue();
        }

        #endregion
    }
}
