/*
 * Grouping control whose collision area is the union of its children's colliders. Both
 * constructors enable rendering on child render.
 */
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Objects.Models.Entities
{
	using Abstracts;
	using Resources;

	public class Dummy : VisualControl
	{
		private readonly CompoundCollider _collider = new CompoundCollider();
		
		public Dummy ()
		{
			SetRenderOnChildsRender(true);
		}
		
		public Dummy (Layer layer, string name) : base(layer, name)
		{
			SetRenderOnChildsRender(true);
		}
		
		protected override Collider GetCollider ()
		{
			return _collider;
		}
		
		public override void UpdateCollider ()
		{
			// Cleared first so colliders of removed children do not remain.
			_collider.SubColliders.Clear();
			
			// Each child is cast to VisualObject; the compound collider holds their colliders in
			// child order.
			foreach(VisualObject visual in Childs)
			{
				_collider.SubColliders.Add(visual.Collider);
			}
		}
		
		public override void OnRemoveResource (Resource resource)
		{
		}
		
		public override void OnUpdateResource (Resource resource)
		{
		}
	}
}
