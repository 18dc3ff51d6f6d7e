/*
 * Builds a textured quad as two triangles in a vertex buffer. The constructors differ in how
 * corners and texture coordinates are given: a unit square at the origin or at a position, four
 * explicit corners, explicit texture corners, or corners moved by a matrix. Each one ends in
 * SetVertices, which creates the buffer and looks up an effect for the texture.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
	public class SpriteGraphics : GraphicsObject
	{
		private Texture _texture;

		public SpriteGraphics(GraphicsManager graphicsManager, Texture texture, Color color)
		{
			// The unit square runs from -0.5 to 0.5; vertices go top-left, top-right,
			// bottom-right, bottom-left, with v = 1 on the top edge.
			var vertices = new[]{
				new RenderVertex(new Vector(-0.5f, 0.5f, 0f), color.Value, 0f, 1f),
				new RenderVertex(new Vector(0.5f, 0.5f, 0f), color.Value, 1f, 1f),
				new RenderVertex(new Vector(0.5f, -0.5f, 0f), color.Value, 1f, 0f),
				new RenderVertex(new Vector(-0.5f, -0.5f, 0f), color.Value, 0f, 0f)
			};

			SetVertices(graphicsManager, vertices, texture);
		}

		public SpriteGraphics(GraphicsManager graphicsManager, Vector position, Texture texture, Color color, float highlightLevel)
		{
			// HighlightLevel is set before SetVertices, which copies it into the effect.
			HighlightLevel = highlightLevel;
			var vertices = new[]{
				new RenderVertex(position + new Vector(-0.5f, 0.5f, 0f), color.Value, 0f, 1f),
				new RenderVertex(position + new Vector(0.5f, 0.5f, 0f), color.Value, 1f, 1f),
				new RenderVertex(position + new Vector(0.5f, -0.5f, 0f), color.Value, 1f, 0f),
				new RenderVertex(position + new Vector(-0.5f, -0.5f, 0f), color.Value, 0f, 0f)
			};
			SetVertices(graphicsManager, vertices, texture);
		}

		public SpriteGraphics(GraphicsManager graphicsManager, Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom, Texture texture, Color color, float highlightLevel)
		{
			HighlightLevel = highlightLevel;
			// The order left-top, right-top, right-bottom, left-bottom matches the indices in
			// SetVertices; here v = 0 is on the leftTop edge.
			var vertices = new [] {
				new RenderVertex(leftTop, color.Value, 0f, 0f),
				new RenderVertex(rightTop, color.Value, 1f, 0f),
				new RenderVertex(rightBottom, color.Value, 1f, 1f),
				new RenderVertex(leftBottom, color.Value, 0f, 1f)
			};

			SetVertices(graphicsManager, vertices, texture);
		}

		public SpriteGraphics(GraphicsManager graphicsManager, Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom, Texture texture, Vector textureLeftTop, Vector textureRightTop, Vector textureLeftBottom, Vector textureRightBottom, Color color, float highlightLevel)
		{
			HighlightLevel = highlightLevel;
			// The caller's texture corners replace the full 0 to 1 range.
			var vertices = new [] {
				new RenderVertex(leftTop, color.Value, textureLeftTop.X, textureLeftTop.Y),
				new RenderVertex(rightTop, color.Value, textureRightTop.X, textureRightTop.Y),
				new RenderVertex(rightBottom, color.Value, textureRightBottom.X, textureRightBottom.Y),
				new RenderVertex(leftBottom, color.Value, textureLeftBottom.X, textureLeftBottom.Y)
			};

			SetVertices(graphicsManager, vertices, texture);
		}

		public SpriteGraphics(GraphicsManager graphicsManager, Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom, Texture texture, Vector textureLeftTop, Vector textureRightTop, Vector textureLeftBottom, Vector textureRightBottom, Color color, float highlightLevel, Matrix transform)
		{
			HighlightLevel = highlightLevel;
			// The transform is baked into the vertex positions once, at construction.
			var vertices = new [] {
				new RenderVertex(leftTop * transform, color.Value, textureLeftTop.X, textureLeftTop.Y),
				new RenderVertex(rightTop * transform, color.Value, textureRightTop.X, textureRightTop.Y),
				new RenderVertex(rightBottom * transform, color.Value, textureRightBottom.X, textureRightBottom.Y),
                new RenderVertex(leftBottom * transform, color.Value, textureLeftBottom.X, textureLeftBottom.Y)
			};

			SetVertices(graphicsManager, vertices, texture);
		}

		public Texture Texture
		{
			get
			{
				return _texture;
			}
			set
			{
				_texture = value;
				// Setting Texture after construction leaves Effect null; only SetVertices looks up
				// a new one here.
				Effect = null;
			}
		}

		private void SetVertices(GraphicsManager graphicsManager, RenderVertex[] vertices, Texture texture)
		{
            // Two triangles, (0,1,2) and (0,2,3), share the diagonal from vertex 0 to vertex 2.
            var indices = new ushort[] { 0, 1, 2, 0, 2, 3 };

			PrimitiveType = RenderPrimitiveType.TriangleList;
			VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(
				graphicsManager.Driver, vertices, indices, true);

			// Set after the buffer is built. This setter clears Effect, so the texture's effect is
			// chosen after it.
			Texture = texture;
			Effect = graphicsManager.GetEffect(texture);

			// GetEffect can return null; then no highlight level is applied.
			if (Effect != null)
			{
				Effect.HighlightLevel = HighlightLevel;
			}
		}
	}
}
