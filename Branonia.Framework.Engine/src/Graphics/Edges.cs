/*
 * Turns a list of points into a one-colour line vertex buffer drawn with the manager's solid
 * effect. The indices are simply 0..n-1, so with a line list, points a, b, c and d draw the
 * segments a-b and c-d.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    public class Edges : GraphicsObject
    {
        public Edges(GraphicsManager graphicsManager, Vector[] points, Color color)
        {
            RenderVertex[] vertices = new RenderVertex[points.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = new RenderVertex(points[i], color.Value, 0, 0);
            }
            ushort[] indexes = new ushort[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                indexes[i] = (ushort)i;
            }
            Effect = graphicsManager.Solid;
            PrimitiveType = RenderPrimitiveType.Lines;
            VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indexes, true);
        }
    }
}
