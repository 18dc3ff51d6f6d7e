/*
 * Holds three vertices; GetEdge returns A to B, B to C and C to A for indexes 0 to 2, and an empty
 * Edge for any other index.
 */
namespace Branonia.Framework.Mathematics.Geometry
{
	public class Triangle
	{
		public Vector A { get; set; }

		public Vector B { get; set; }

		public Vector C { get; set; }

		public Triangle()
		{

		}

		public Triangle(Vector a, Vector b, Vector c)
		{
			A = a;
			B = b;
			C = c;
		}

		public Edge GetEdge(int i)
		{
			switch (i)
			{
				case 0: return new Edge(A, B);
				case 1: return new Edge(B, C);
				case 2: return new Edge(C, A);
				default: return new Edge();
			}
		}
	}
}
