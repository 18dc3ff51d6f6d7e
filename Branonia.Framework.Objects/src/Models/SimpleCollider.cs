/*
 * Base for colliders backed by a single Box2D shape; the pairwise test runs Box2D's overlap check
 * on the two shapes with identity transforms, so both must already be in the same coordinates.
 */
using Branonia.Framework.Mathematics.Geometry;
using Box2D.Collision;
using Box2D.Collision.Shapes;
using Box2D.Common;

namespace Branonia.Framework.Objects.Models
{
	public abstract class SimpleCollider : Collider
	{
		internal abstract b2Shape Shape { get; }


		/// <summary>
		/// A non-simple collider gets the call reversed, which lets a CompoundCollider test its
		/// members against this shape.
		/// </summary>
		public override bool HasCollision(Collider collider)
		{
		
			if (collider is SimpleCollider)
				return HasCollision((SimpleCollider)collider);
			return collider.HasCollision(this);
		}
		public bool HasCollision(SimpleCollider collider)
		{
			var transform1 = b2Transform.Identity;
			var transform2 = b2Transform.Identity;
			// This sets a static Box2D setting, so it affects every later Box2D call in the
			// process.
			b2Settings.b2_epsilon = 1e-10f; // union more
			return b2Collision.b2TestOverlap(Shape, 0, collider.Shape, 0, ref transform1, ref transform2);
		}
	}
}
