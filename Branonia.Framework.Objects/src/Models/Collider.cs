using Branonia.Framework.Mathematics.Geometry;

namespace Branonia.Framework.Objects.Models
{
	/// <summary>
	/// Base for collision shapes. The bounds and overlap test work in the shape's own stored
	/// coordinates.
	/// </summary>
	public abstract class Collider
	{
		public abstract Bounds GetBounds();

		public abstract bool HasCollision(Collider collider);

		/// <summary>
		/// Empty colliders hold no geometry and are left out when colliders are merged.
		/// </summary>
		public abstract  bool Empty { get; } // чтобы при объеднении не учитывать пустые
	}
}
