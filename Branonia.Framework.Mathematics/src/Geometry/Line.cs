/*
 * Keeps a point and a direction, normalized at construction; neither can be reassigned from
 * outside.
 */
namespace Branonia.Framework.Mathematics.Geometry
{
	public class Line
	{
		public Vector Point { get; private set; }

		public Vector Direction { get; private set; }

		public Line(Vector point, Vector direction)
		{
			Point = point;
			Direction = direction.Normalize();
		}
	}
}
