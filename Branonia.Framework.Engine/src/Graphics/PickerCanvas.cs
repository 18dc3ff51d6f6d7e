/*
 * Records geometry drawn through ICanvas as triangles, edges and polylines for hit-testing, and
 * reports whether any of it lies in a frustum. The draw calls do not touch Bounds; only Apply
 * rebuilds it, so call Apply or ChangeTransform before InFrustum. Clear empties everything and
 * resets Transform to identity.
 */
using System.Collections.Generic;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
	public class PickerCanvas : ICanvas
	{
		public string Id;

		public int Index;

		public Bounds Bounds = new Bounds();

		public Matrix Transform { get; set; }

		public bool UseTransform { get; set; }

		public bool UseFirstZ { get; set; }

		public void Clear()
		{
			Bounds = new Bounds();
			_triangles.Clear();
			_edges.Clear();
			_polylines.Clear();
			Transform = Matrix.Identity;
		}

		public void DrawEdges(Vector[] points)
		{
			// Points are paired as (0,1), (2,3) and so on; with 5 points the last is dropped and 2
			// edges are made.
			for (var i = 1; i < points.Length; i += 2)
			{
				_edges.Add(new Edge(points[i - 1], points[i]));
			}
		}

		public void DrawPolyline(Vector[] points, bool loop = false)
		{
			// The array is stored, not copied, and loop is ignored; Apply rewrites its points in
			// place.
			_polylines.Add(points);
		}

		public void DrawSprite(
			Vector leftTop, Vector rightTop,
			Vector leftBottom, Vector rightBottom)
		{
			// The quad is split along the left-top to right-bottom diagonal.
			_triangles.Add(new Triangle(leftTop, rightTop, rightBottom));
			_triangles.Add(new Triangle(leftTop, rightBottom, leftBottom));
		}

		public void DrawSprite(
			Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom,
			Vector textureLeftTop, Vector textureRightTop, Vector textureLeftBottom, Vector textureRightBottom)
		{
			// Texture coordinates play no part in picking.
			DrawSprite(leftTop, rightTop, leftBottom, rightBottom);
		}

		public void DrawTriangles(Vector[] points, Vector[] textureCoords, ushort[] indexes)
		{
			// Indices are taken three at a time; one or two leftover indices are dropped.
			for (var i = 2; i < indexes.Length; i += 3)
			{
				_triangles.Add(new Triangle(points[indexes[i - 2]], points[indexes[i - 1]], points[indexes[i]]));
			}
		}

		public void DrawTriangles(Vector[] points)
		{
			for (var i = 2; i < points.Length; i += 3)
			{
				_triangles.Add(new Triangle(points[i - 2], points[i - 1], points[i]));
			}
		}

		public void DrawTriangles(RenderVertex[] vertices, ushort[] indices, Texture texture)
		{
			for (var i = 2; i < indices.Length; i += 3)
			{
				_triangles.Add(
					new Triangle(vertices[indices[i - 2]].Position, vertices[indices[i - 1]].Position,
							vertices[indices[i]].Position));
			}
		}

		public int RenderQueue { get; set; }

		public bool InFrustum(Frustum frustum)
		{
			// The bounds check rejects early; after it, one primitive inside is enough, checked as
			// triangles, then polylines, then edges.
			if (!frustum.Include(Bounds))
			{
				return false;
			}

			foreach (var t in _triangles)
			{
				if (frustum.Include(t))
				{
					return true;
				}
			}

			foreach (var line in _polylines)
			{
				if (frustum.Include(line))
				{
					return true;
				}
			}

			foreach (var edge in _edges)
			{
				if (frustum.Include(edge))
				{
					return true;
				}
			}

			return false;
		}

		public void ChangeTransform(Matrix m)
		{
			// Geometry already holds the old transform, so the inverse undoes it first: a point p
			// stored as p*T becomes p*T*T⁻¹*m = p*m.
			Transform = Transform.Inverse() * m;
			Apply();
			Transform = m;
		}

		public void Apply()
		{
			// Each stored point is multiplied by Transform in place and Bounds is rebuilt from the
			// results; a second call applies the transform again.
			Bounds = new Bounds();
			foreach (var t in _triangles)
			{
				t.A *= Transform;
				t.B *= Transform;
				t.C *= Transform;
				Bounds.Test(t.A);
				Bounds.Test(t.B);
				Bounds.Test(t.C);
			}

			foreach (var line in _polylines)
			{
				int i;
				for (i = 0; i < line.Length; i++)
				{
					line[i] *= Transform;
					Bounds.Test(line[i]);
				}
			}

			foreach (var edge in _edges)
			{
				edge.A *= Transform;
				edge.B *= Transform;
				Bounds.Test(edge.A);
				Bounds.Test(edge.B);
			}
		}

		private readonly List<Triangle> _triangles = new List<Triangle>();
		private readonly List<Edge> _edges = new List<Edge>();
		private readonly List<Vector[]> _polylines = new List<Vector[]>();
	}
}
