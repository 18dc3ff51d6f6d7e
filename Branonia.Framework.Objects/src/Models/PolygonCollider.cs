/*
 * Builds a Box2D polygon collider from a point list, first putting the points into
 * counter-clockwise order.
 */
using Box2D.Collision.Shapes;
using Box2D.Common;

using Branonia.Framework.Mathematics;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Mathematics.Geometry;

namespace Branonia.Framework.Objects.Models
{
	public class PolygonCollider : SimpleCollider
	{
		readonly b2PolygonShape _shape = new b2PolygonShape();
		/// <summary>
		/// Any two points equal in x and y within MathF.EqualEpsilon make it return with the shape
		/// unchanged; the winding test below needs at least three points.
		/// </summary>
		public void SetVertexes(Vector[] polygon)
		{
			for (var i = 0; i < polygon.Length; i++)
			{
				for (var j = i + 1; j < polygon.Length; j++)
				{

					var a = polygon[i];
					var b = polygon[j];

					if (Vector.EqualXY(a, b, MathF.EqualEpsilon))
					{
						return;
					}
				}
			}

			// The sign of the z of edge 0→1 × edge 0→2 gives the winding: (0,0),(1,0),(0,1) gives
			// 1 and is kept, while (0,1),(1,0),(0,0) gives -1 and is reversed; zero also takes the
			// reversal.
			var crossProduct = Vector.CrossProduct(polygon[1] - polygon[0], polygon[2] - polygon[0]).Z;
			if (crossProduct > 0)
			{
				_shape.Set(polygon.Select(v => new b2Vec2(v.X, v.Y)).ToArray(), polygon.Length);
			}
			else
			{
				var l = new List<Vector>();
				for (var i = polygon.Length - 1; i >= 0; i--)
					l.Add(polygon[i]);

				_shape.Set(l.Select(v => new b2Vec2(v.X, v.Y)).ToArray(), l.Count);
			}
		}


		internal override b2Shape Shape
		{
			get
			{
				return (_shape);
			}
		}

		public override Bounds GetBounds()
		{
			var bounds = new Bounds();
			for (var i = 0; i < _shape.VertexCount; i++)
				bounds.Test(_shape.Vertices[i].x, _shape.Vertices[i].y, 0);

			return bounds;
		}

		public override bool Empty
		{
			get
			{
				return (_shape.VertexCount == 0);
			}
		}

	}
}
