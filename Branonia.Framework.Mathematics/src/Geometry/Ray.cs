/*
 * Adds nothing to Line; it is built and normalized exactly like one.
 */
namespace Branonia.Framework.Mathematics.Geometry
{
	public class Ray : Line
	{
		public Ray(Vector point, Vector direction)
			: base(point, direction)
		{

		}
	}
}
