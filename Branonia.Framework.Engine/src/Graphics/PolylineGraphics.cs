/*
 * Builds a line-list vertex buffer for a polyline in one colour, drawn with the manager's Solid
 * effect.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
	internal class PolylineGraphics : GraphicsObject
	{
		public PolylineGraphics(GraphicsManager graphicsManager, Vector[] points, Color color) : base()
		{
			var vertices = new RenderVertex[points.Length];
			int i;
			for (i = 0; i < vertices.Length; i++)
			{
				vertices[i] = new RenderVertex(points[i], color.Value, 0f, 0f);
			}

			// Each consecutive pair of points forms a segment: 4 points give the indices 0,1, 1,2,
			// 2,3; a single point gives no indices.
			var indices = new ushort[(points.Length - 1) * 2];
			for (i = 0; i < points.Length - 1; i++)
			{
				indices[i * 2] = (ushort)i;
				indices[i * 2 + 1] = (ushort)(i + 1);
			}

			Effect = graphicsManager.Solid;
			PrimitiveType = RenderPrimitiveType.LineList;

			VertexBuffer = RenderingFacade.Instance.Factory.CreateVertexBuffer(graphicsManager.Driver, vertices, indices, true);
		}
	}
}
