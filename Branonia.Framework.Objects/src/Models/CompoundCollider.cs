/*
 * Groups colliders into one: the bounds are the union of the valid sub-bounds, and a collision
 * with any member counts as a collision of the whole.
 */
using System;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using System.Collections.Generic;

namespace Branonia.Framework.Objects.Models
{
	public class CompoundCollider : Collider
	{
		public List<Collider> SubColliders = new List<Collider>();

		public override Bounds GetBounds()
		{
			var bounds = new Bounds();
			foreach (var collider in SubColliders)
			{
				var b = collider.GetBounds();
				if (b.IsValid())
				{
					bounds.Test(b.Max);
					bounds.Test(b.Min);
				}
			}

			return bounds;
		}

		public override bool HasCollision(Collider collider)
		{
			foreach (var c in SubColliders)
			{
				if (c.HasCollision(collider))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Counts members only, so a list holding only empty colliders is not Empty.
		/// </summary>
		public override Boolean Empty
		{
			get
			{
				return (SubColliders.Count == 0);
			}
		}

	}
}
