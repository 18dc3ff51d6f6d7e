/*
 * Builds a drawable object from caller-supplied vertices and triangle indexes, choosing its effect
 * from the texture and storing highlight level and colour beside the vertex buffer.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    public class TrianglesBuffer : GraphicsObject
    {
        /// <summary>
        /// The buffer is created with false where the other draw objects pass true.
        /// </summary>
        public TrianglesBuffer(GraphicsManager graphicsManager, RenderVertex[] vertices, ushort[] indexes, Texture texture,
                         float highlightLevel, Color color)
        {
            Effect = graphicsManager.GetEffect(texture);
            // Each three indexes form one triangle, so 0, 1, 2, 0, 2, 3 draws two triangles over
            // four corners.
            PrimitiveType = RenderPrimitiveType.TriangleList;
            VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indexes, false);
            HighlightLevel = highlightLevel;
            Color = color;
        }
    }
}
