namespace Branonia.Framework.Mathematics.Geometry
{
	/// <summary>
	/// Axis-aligned box. A new or cleared box is empty, with Min above Max, until a point is
	/// tested; IsValid tells the two states apart.
	/// </summary>
	public class Bounds
	{
		public Vector Min;

		public Vector Max;

		public Bounds()
		{
			Clear();
		}

		public Bounds(Vector min, Vector max)
		{
			Min = min;
			Max = max;
		}

		/// <summary>
		/// A flat box at z = 0, given as its x and y extents.
		/// </summary>
		public Bounds(float minX, float minY, float maxX, float maxY)
			: this(new Vector(minX, minY), new Vector(maxX, maxY))
		{
		}

		public void Clear()
		{
			Min = new Vector(MathF.MaxFloat, MathF.MaxFloat, MathF.MaxFloat);
			Max = new Vector(MathF.MinFloat, MathF.MinFloat, MathF.MinFloat);
		}

		public bool IsValid()
		{
			return Min.x <= Max.x && Min.y <= Max.y && Min.z <= Max.z;
		}

		/// <summary>
		/// Grows the box to take in the point.
		/// </summary>
		public void Test(float x, float y, float z)
		{
			if (x < Min.x) Min.x = x;
			if (y < Min.y) Min.y = y;
			if (z < Min.z) Min.z = z;
			if (x > Max.x) Max.x = x;
			if (y > Max.y) Max.y = y;
			if (z > Max.z) Max.z = z;
		}

		public void Test(Vector v)
		{
			Test(v.x, v.y, v.z);
		}

		public void Test(Vector[] points)
		{
			foreach (var v in points)
				Test(v.x, v.y, v.z);
		}

		public Vector GetSize()
		{
			return Max - Min;
		}

		/// <summary>
		/// The near face's z for the corners 0-3 of the box, the far face's for 4-7.
		/// </summary>
		public float GetZ(int index)
		{
			return index < 4 ? Min.z : Max.z;
		}

		/// <summary>
		/// True when the inner box lies wholly inside this one; shared faces count as inside.
		/// </summary>
		public bool Contains(Bounds inner)
		{
			return Min.x <= inner.Min.x && inner.Max.x <= Max.x &&
			       Min.y <= inner.Min.y && inner.Max.y <= Max.y &&
			       Min.z <= inner.Min.z && inner.Max.z <= Max.z;
		}

		/// <summary>
		/// True when the two boxes overlap; touching faces count as overlap.
		/// </summary>
		public static bool Cross(Bounds a, Bounds b)
		{
			return a.Min.x <= b.Max.x && b.Min.x <= a.Max.x &&
			       a.Min.y <= b.Max.y && b.Min.y <= a.Max.y &&
			       a.Min.z <= b.Max.z && b.Min.z <= a.Max.z;
		}

		/// <summary>
		/// Splits the box in two halves across the x axis, the lower half first.
		/// </summary>
		public Bounds[] DivideX()
		{
			var middle = (Min.x + Max.x) * 0.5f;
			return new[] { new Bounds(Min, new Vector(middle, Max.y, Max.z)), new Bounds(new Vector(middle, Min.y, Min.z), Max) };
		}

		public Bounds[] DivideY()
		{
			var middle = (Min.y + Max.y) * 0.5f;
			return new[] { new Bounds(Min, new Vector(Max.x, middle, Max.z)), new Bounds(new Vector(Min.x, middle, Min.z), Max) };
		}

		/// <summary>
		/// The four corners of a flat quad in cyclic order: (x, y), (x + w, y), (x + w, y + h),
		/// (x, y + h).
		/// </summary>
		public static Vector[] CreateVertices(float x, float y, float w, float h)
		{
			return new[] { new Vector(x, y), new Vector(x + w, y), new Vector(x + w, y + h), new Vector(x, y + h) };
		}

		public static Vector[] CreateVertices(Bounds bounds)
		{
			var size = bounds.GetSize();
			return CreateVertices(bounds.Min.x, bounds.Min.y, size.x, size.y);
		}

		/// <summary>
		/// Two triangles over the corners that CreateVertices gives.
		/// </summary>
		public static ushort[] CreateTrianglesIndexes()
		{
			return new ushort[] { 0, 1, 2, 0, 2, 3 };
		}
	}
}
