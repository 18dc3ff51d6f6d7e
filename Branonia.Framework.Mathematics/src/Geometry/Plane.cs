/*
 * Normalizes (a, b, c) into the unit Normal and divides d by the same length, so A*x + B*y + C*z +
 * D for a point gives its signed distance.
 */
namespace Branonia.Framework.Mathematics.Geometry
{
	public class Plane
	{
		public Vector Normal { get; private set; }

		public float A { get { return Normal.X; } }

		public float B { get { return Normal.Y; } }

		public float C { get { return Normal.Z; } }

		public float D { get; private set; }

		public Plane()
		{

		}

		public Plane(float a, float b, float c, float d)
		{
			var length = new Vector(a, b, c);

			var l = 1.0f / length.GetLength();

			Normal = new Vector(a * l, b * l, c * l);

			D = d * l;
		}
	}
}
