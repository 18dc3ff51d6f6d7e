/*
 * Pairs two endpoints, A and B; the empty constructor leaves both unassigned.
 */
namespace Branonia.Framework.Mathematics.Geometry
{
	public class Edge
	{
		public Vector A { get; set; }

		public Vector B { get; set; }

		public Edge()
		{

		}

		public Edge(Vector a, Vector b)
		{
			A = a;
			B = b;
		}
	}
}
