/*
 * A rectangular collider backed by a Box2D polygon shape, whose vertices also give its bounds.
 */
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
namespace Branonia.Framework.Objects.Models
{
	public class BoxCollider : SimpleCollider
	{
		readonly b2PolygonShape _shape = new b2PolygonShape();
		/// <summary>
		/// Box2D's SetAsBox takes half-extents, so size (2,1) yields a 4 by 2 box rotated by angle,
		/// in radians, around center.
		/// </summary>
		public void SetVertexes(Vector center, Vector size, float angle)
		{
			_shape.SetAsBox(size.X, size.Y, new b2Vec2(center.X, center.Y), angle);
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

		public override Boolean Empty
		{
			get
			{
				return (_shape.VertexCount == 0);
			}
		}

	}
}
