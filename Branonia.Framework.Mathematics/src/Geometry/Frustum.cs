/*
 * Tests geometry against four side planes built from a projection matrix. A point is in front of a
 * plane when A*x + B*y + C*z + D is strictly positive. The point, edge, polyline and box tests
 * evaluate untransformed points against these planes. The triangle test instead projects its
 * vertices through the stored matrix and checks them in 2D against the square from -1 to 1. No
 * near or far plane is built, so depth never rejects anything.
 */
namespace Branonia.Framework.Mathematics.Geometry
{
	public class Frustum
	{
		private readonly Plane[] _planes = new[] { new Plane(), new Plane(), new Plane(), new Plane() };

		private readonly Matrix _projection;

		public Frustum(Matrix projection)
		{
			_projection = projection;

			var a = projection.ToArray();

			// Planes 0 and 1 are the fourth element of each group of four in ToArray minus and
			// plus the first element. Planes 2 and 3 do the same with the second element. Plane
			// normalizes each result, so the evaluated sum is a signed distance.
			_planes[0] = new Plane(a[3] - a[0], a[7] - a[4], a[11] - a[8], a[15] - a[12]);
			_planes[1] = new Plane(a[3] + a[0], a[7] + a[4], a[11] + a[8], a[15] + a[12]);

			_planes[2] = new Plane(a[3] + a[1], a[7] + a[5], a[11] + a[9], a[15] + a[13]);
			_planes[3] = new Plane(a[3] - a[1], a[7] - a[5], a[11] - a[9], a[15] - a[13]);
		}

		public bool Include(Vector[] polyline)
		{
			// A polyline is rejected only when every point lies on or behind one single plane.
			// Points spread behind different planes still pass, so the test is conservative, and
			// an empty array returns false.
			for (var i = 0; i < _planes.Length; i++)
			{
				var anyInside = false;
				foreach (var v in polyline)
				{
					if (_planes[i].A * v.X + _planes[i].B * v.Y + _planes[i].C * v.Z + _planes[i].D > 0.0f)
					{
						anyInside = true;
						break;
					}
				}

				if (!anyInside)
					return false;
			}

			return true;
		}

		public bool Include(Edge e)
		{
			// Same conservative test, using the edge's two endpoints.
			for (var i = 0; i < _planes.Length; i++)
			{
				if (_planes[i].A * e.A.X + _planes[i].B * e.A.Y + _planes[i].C * e.A.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * e.B.X + _planes[i].B * e.B.Y + _planes[i].C * e.B.Z + _planes[i].D > 0.0f)
					continue;

				return false;
			}

			return true;
		}

		public bool Include(Triangle t)
		{
			// Vertices go through the stored projection and only their x and y are then compared
			// with the square from -1 to 1.
			var p = new Triangle(t.A * _projection, t.B * _projection, t.C * _projection);

			return Cross(p);
		}

		bool Cross(Vector v)
		{
			// Both bounds are inclusive, so a point on the square's border counts as inside.
			return v.x >= -1.0f && v.x <= 1.0f && v.y >= -1.0f && v.y <= 1.0f;
		}

		bool Cross(Triangle t)
		{
			if (Cross(t.A)) return true;
			if (Cross(t.B)) return true;
			if (Cross(t.C)) return true;

			// If all three vertices lie past the same side of the square, that side separates the
			// triangle from it.
			if (t.A.x < -1.0f && t.B.x < -1.0f && t.C.x < -1.0f) return false;
			if (t.A.x > 1.0f && t.B.x > 1.0f && t.C.x > 1.0f) return false;

			if (t.A.y < -1.0f && t.B.y < -1.0f && t.C.y < -1.0f) return false;
			if (t.A.y > 1.0f && t.B.y > 1.0f && t.C.y > 1.0f) return false;

			// The sign of the cross product's z gives the winding, which decides which side of
			// each edge is the interior; a degenerate triangle with z equal to 0 takes the else
			// branch.
			var left = Vector.CrossProduct(t.B - t.A, t.C - t.A).z < 0.0f;

			for (var i = 0; i < 3; i++)
			{
				var e = t.GetEdge(i);

				// a*x + b*y + c is zero on the edge's line; for the edge (0,0) to (1,0) it reduces
				// to -y. The sums below evaluate it at the corners (-1,-1), (-1,1), (1,1) and
				// (1,-1).
				var a = e.B.y - e.A.y;
				var b = e.A.x - e.B.x;
				var c = e.B.x * e.A.y - e.A.x * e.B.y;

				// The edge is skipped if any corner lies on its interior side. When none does,
				// counting corners exactly on the line as outside, the edge separates the square
				// from the triangle and the result is false.
				if (left)
				{
					if (-a - b + c > 0.0f) continue;
					if (-a + b + c > 0.0f) continue;
					if (a + b + c > 0.0f) continue;
					if (a - b + c > 0.0f) continue;
				}
				else
				{
					if (-a - b + c < 0.0f) continue;
					if (-a + b + c < 0.0f) continue;
					if (a + b + c < 0.0f) continue;
					if (a - b + c < 0.0f) continue;
				}

				return false;
			}

			return true;
		}

		public bool Include(Vector v)
		{
			// A point must be strictly in front of all four planes; a point exactly on a plane
			// counts as outside.
			for (var i = 0; i < _planes.Length; i++)
			{
				if (!(_planes[i].A * v.X + _planes[i].B * v.Y + _planes[i].C * v.Z + _planes[i].D > 0.0f))
					return false;
			}

			return true;
		}

		public bool Include(Bounds b)
		{
			// A null box counts as outside.
			if (b == null) return false;

			for (var i = 0; i < _planes.Length; i++)
			{
				// The box passes a plane if any of its eight corners is in front of it, so like
				// the polyline test it can accept a box that misses the frustum near a corner.
				if (_planes[i].A * b.Min.X + _planes[i].B * b.Min.Y + _planes[i].C * b.Min.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Max.X + _planes[i].B * b.Min.Y + _planes[i].C * b.Min.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Min.X + _planes[i].B * b.Max.Y + _planes[i].C * b.Min.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Max.X + _planes[i].B * b.Max.Y + _planes[i].C * b.Min.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Min.X + _planes[i].B * b.Min.Y + _planes[i].C * b.Max.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Max.X + _planes[i].B * b.Min.Y + _planes[i].C * b.Max.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Min.X + _planes[i].B * b.Max.Y + _planes[i].C * b.Max.Z + _planes[i].D > 0.0f)
					continue;
				if (_planes[i].A * b.Max.X + _planes[i].B * b.Max.Y + _planes[i].C * b.Max.Z + _planes[i].D > 0.0f)
					continue;

				return false;
			}

			return true;
		}
	}
}
