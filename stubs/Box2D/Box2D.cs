// Stand-in for the Box2D collision library, which no registry serves: the convex polygon shape
// and the overlap test that the Objects part's colliders call.
using System;

namespace Box2D.Common
{
	public struct b2Vec2
	{
		public float x;
		public float y;

		public b2Vec2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// A position and a rotation, given by its cosine and sine.
	/// </summary>
	public struct b2Transform
	{
		public b2Vec2 p;
		public float c;
		public float s;

		public static b2Transform Identity
		{
			get { return new b2Transform { c = 1 }; }
		}

		internal b2Vec2 Apply(b2Vec2 v)
		{
			return new b2Vec2(c * v.x - s * v.y + p.x, s * v.x + c * v.y + p.y);
		}
	}

	public static class b2Settings
	{
		/// <summary>
		/// Shapes closer than this count as touching.
		/// </summary>
		public static float b2_epsilon = 1.192092896e-07f;
	}
}

namespace Box2D.Collision.Shapes
{
	using Box2D.Common;

	public abstract class b2Shape
	{
	}

	/// <summary>
	/// A convex polygon, its vertices counter-clockwise.
	/// </summary>
	public class b2PolygonShape : b2Shape
	{
		public b2Vec2[] Vertices = new b2Vec2[0];

		public int VertexCount
		{
			get { return Vertices.Length; }
		}

		public void Set(b2Vec2[] vertices, int count)
		{
			Vertices = new b2Vec2[count];
			Array.Copy(vertices, Vertices, count);
		}

		/// <summary>
		/// A box of half-width hx and half-height hy about center, turned by angle radians.
		/// </summary>
		public void SetAsBox(float hx, float hy, b2Vec2 center, float angle)
		{
			var transform = new b2Transform { p = center, c = (float)Math.Cos(angle), s = (float)Math.Sin(angle) };
			Vertices = new[]
			{
				transform.Apply(new b2Vec2(-hx, -hy)), transform.Apply(new b2Vec2(hx, -hy)),
				transform.Apply(new b2Vec2(hx, hy)), transform.Apply(new b2Vec2(-hx, hy)),
			};
		}
	}
}

namespace Box2D.Collision
{
	using Box2D.Collision.Shapes;
	using Box2D.Common;

	public static class b2Collision
	{
		/// <summary>
		/// Separating axes: the polygons overlap unless, along the normal of some edge of either,
		/// their projections lie more than b2_epsilon apart. Touching counts as overlap.
		/// </summary>
		public static bool b2TestOverlap(b2Shape shapeA, int indexA, b2Shape shapeB, int indexB, ref b2Transform xfA, ref b2Transform xfB)
		{
			var a = Place((b2PolygonShape)shapeA, xfA);
			var b = Place((b2PolygonShape)shapeB, xfB);
			if (a.Length == 0 || b.Length == 0)
				return false;

			return !Separated(a, b) && !Separated(b, a);
		}

		private static b2Vec2[] Place(b2PolygonShape shape, b2Transform transform)
		{
			return Array.ConvertAll(shape.Vertices, transform.Apply);
		}

		private static bool Separated(b2Vec2[] edges, b2Vec2[] other)
		{
			for (var i = 0; i < edges.Length; i++)
			{
				var from = edges[i];
				var to = edges[(i + 1) % edges.Length];
				var normal = new b2Vec2(to.y - from.y, from.x - to.x);
				var length = (float)Math.Sqrt(normal.x * normal.x + normal.y * normal.y);
				if (length == 0)
					continue;

				float minA, maxA, minB, maxB;
				Project(edges, normal, length, out minA, out maxA);
				Project(other, normal, length, out minB, out maxB);
				if (minB - maxA > b2Settings.b2_epsilon || minA - maxB > b2Settings.b2_epsilon)
					return true;
			}

			return false;
		}

		private static void Project(b2Vec2[] points, b2Vec2 normal, float length, out float min, out float max)
		{
			min = float.MaxValue;
			max = float.MinValue;
			foreach (var point in points)
			{
				var d = (point.x * normal.x + point.y * normal.y) / length;
				min = Math.Min(min, d);
				max = Math.Max(max, d);
			}
		}
	}
}
