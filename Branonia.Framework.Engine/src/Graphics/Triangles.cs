/*
 * Builds a drawable triangle list from plain or textured points, optionally with a matrix applied
 * to each position. Every constructor turns the points into RenderVertex values that carry the
 * colour's packed value. It then chooses the manager's Solid effect or the effect the manager
 * gives for the texture, and sets the inherited primitive type to a triangle list. Finally the
 * rendering factory creates the vertex buffer on the manager's driver with preMul true. The buffer
 * is made once, in the constructor, and the class keeps no points of its own.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    /// <summary>
    /// Draws a triangle list; the point count should be a multiple of three when indexes are
    /// generated.
    /// </summary>
    public class Triangles : GraphicsObject
    {
        /// <summary>
        /// Untextured points get texture coordinates 0,0 and the indexes 0, 1, 2, and so on, so
        /// each three points in order make one triangle: six points give 0-1-2 and 3-4-5.
        /// </summary>
        public Triangles(GraphicsManager graphicsManager, Vector[] points, Color color)
        {
            RenderVertex[] vertices = new RenderVertex[points.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = new RenderVertex(points[i], color.Value, 0, 0);
            }
            ushort[] indexes = new ushort[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                // Indexes are 16-bit, so point counts up to 65536 get distinct values.
                indexes[i] = (ushort)i;
            }
            Effect = graphicsManager.Solid;
            PrimitiveType = RenderPrimitiveType.TriangleList;
            VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indexes, true);
        }

        /// <summary>
        /// textureCoords must be at least as long as points, and the given indexes are used as is.
        /// </summary>
        public Triangles(GraphicsManager graphicsManager, Vector[] points, Vector[] textureCoords, ushort[] indexes, Texture texture, Color color)
        {
            RenderVertex[] vertices = new RenderVertex[points.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                // Only X and Y of each texture coordinate are used, and entries beyond
                // points.Length are ignored.
                vertices[i] = new RenderVertex(points[i], color.Value, textureCoords[i].X, textureCoords[i].Y);
            }
            Effect = graphicsManager.GetEffect(texture);
            PrimitiveType = RenderPrimitiveType.TriangleList;
            VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indexes, true);
        }

        /// <summary>
        /// The transform is baked into the vertex positions once at construction.
        /// </summary>
        public Triangles(GraphicsManager graphicsManager, Vector[] points, Color color, Matrix transform)
        {
            RenderVertex[] vertices = new RenderVertex[points.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = new RenderVertex(points[i] * transform, color.Value, 0, 0);
            }
            ushort[] indexes = new ushort[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                indexes[i] = (ushort)i;
            }
            Effect = graphicsManager.Solid;
            PrimitiveType = RenderPrimitiveType.TriangleList;
            VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indexes, true);
        }

        /// <summary>
        /// Textured form with the matrix baked in: positions are transformed, while texture
        /// coordinates and the caller's indexes pass through unchanged.
        /// </summary>
        public Triangles(GraphicsManager graphicsManager, Vector[] points, Vector[] textureCoords, ushort[] indexes,
                         Texture texture, Color color, Matrix transform)
        {
            RenderVertex[] vertices = new RenderVertex[points.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = new RenderVertex(points[i] * transform, color.Value, textureCoords[i].X, textureCoords[i].Y);
            }
            Effect = graphicsManager.GetEffect(texture);
            PrimitiveType = RenderPrimitiveType.TriangleList;
            VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indexes, true);
        }
    }
}
