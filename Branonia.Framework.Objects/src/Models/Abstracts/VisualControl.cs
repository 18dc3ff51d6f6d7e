/*
 * Gives scene objects pointer events and drag settings. Each Rise method raises its event on this
 * control and then calls the same method on the parent that GetParent<VisualControl>() returns, so
 * one pointer action bubbles upward until no such parent is found. Both constructors create the
 * seven EventMotion instances through InitEvents, and the Rise methods and GetResources rely on
 * them being non-null. Drag has no Rise method here, and the drag limits, receivers and flags are
 * only stored for other code to read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Localization;

namespace Branonia.Framework.Objects.Models.Abstracts
{
	public abstract class VisualControl : VisualObject
	{

		[BrowsableAttribute(false)]
		public EventMotion EndHover
		{
			get;
			set;
		}

		/// <summary>
		/// Bubbling is recursive: in a chain of three controls the innermost handler runs first and
		/// the outermost last, each getting the same three positions.
		/// </summary>
		public void RiseEndHover(Vector positionWindow,Vector positionScene, Vector positionObject)
		{
			EndHover.Rise(this,positionWindow, positionScene, positionObject);
			var parentVisualControl = GetParent<VisualControl>();
			if (parentVisualControl != null)
			{
				parentVisualControl.RiseEndHover(positionWindow, positionScene, positionObject);
			}
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Hover")]
		[PropertyEditorDescription("Hover description")]
		public EventMotion Hover
		{
			get;
			set;
		}

		/// <summary>
		/// If a handler throws, the ancestors' handlers for this call are not reached.
		/// </summary>
		public void RiseHover(Vector positionWindow, Vector positionScene, Vector positionObject)
		{
			Hover.Rise(this,positionWindow, positionScene, positionObject);
			var parentVisualControl = GetParent<VisualControl>();
			if (parentVisualControl != null)
			{
				parentVisualControl.RiseHover(positionWindow, positionScene, positionObject);
			}
		}

		[BrowsableAttribute(false)]
		public EventMotion EndMove
		{
			get;
			set;
		}

		public void RiseEndMove(Vector positionWindow, Vector positionScene, Vector positionObject)
		{
			EndMove.Rise(this,positionWindow, positionScene, positionObject);
			var parentVisualControl =GetParent<VisualControl>();
			if (parentVisualControl != null)
			{
				parentVisualControl.RiseEndMove(positionWindow, positionScene, positionObject);
			}
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Move")]
		[PropertyEditorDescription("Move description")]
		public EventMotion Move
		{
			get;
			set;
		}

		public void RiseMove(Vector positionWindow, Vector positionScene, Vector positionObject)
		{
			Move.Rise(this,positionWindow, positionScene, positionObject);
			var parentVisualControl = GetParent<VisualControl>();
			if (parentVisualControl != null)
			{
				parentVisualControl.RiseMove(positionWindow, positionScene, positionObject);
			}
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Down")]
		[PropertyEditorDescription("Down description")]
		public EventMotion Down
		{
			get;
			set;
		}

		/// <summary>
		/// Handlers run before the parent lookup, so a handler that changes the parent also changes
		/// where the rest of the bubbling goes.
		/// </summary>
		public void RiseDown(Vector positionWindow, Vector positionScene, Vector positionObject)
		{
			Down.Rise(this,positionWindow, positionScene, positionObject);
			var parentVisualControl = GetParent<VisualControl>();
			if (parentVisualControl != null)
			{
				parentVisualControl.RiseDown(positionWindow, positionScene, positionObject);
			}
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Up")]
		[PropertyEditorDescription("Up description")]
		public EventMotion Up
		{
			get;
			set;
		}

		/// <summary>
		/// The three positions are passed unchanged to every ancestor; positionObject is not
		/// recomputed for each parent.
		/// </summary>
		public void RiseUp(Vector positionWindow, Vector positionScene, Vector positionObject)
		{
			Up.Rise(this,positionWindow, positionScene, positionObject);
			var parentVisualControl = GetParent<VisualControl>();
			if (parentVisualControl != null)
			{
				parentVisualControl.RiseUp(positionWindow, positionScene, positionObject);
			}
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Drag")]
		[PropertyEditorDescription("Drag description")]
		public EventMotion Drag
		{
			get;
			set;
		}

		/// <summary>
		/// The drag limits are plain stored values; nothing in this class clamps positions with
		/// them.
		/// </summary>
		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("DragRestriction")]
		[PropertyEditorDescription("DragRestriction description")]
		public Boolean DragRestriction
		{
			get;
			set;
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("DragFromX")]
		[PropertyEditorDescription("DragFromX description")]
		public Single DragFromX
		{
			get;
			set;
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("DragFromY")]
		[PropertyEditorDescription("DragFromY description")]
		public Single DragFromY
		{
			get;
			set;
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("DragToX")]
		[PropertyEditorDescription("DragToX description")]
		public Single DragToX
		{
			get;
			set;
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("DragToY")]
		[PropertyEditorDescription("DragToY description")]
		public Single DragToY
		{
			get;
			set;
		}

		/// <summary>
		/// Collects in a fixed order: base resources, then each child's, then those of the seven
		/// events. Nothing is removed, so a resource reached through two of these sources appears
		/// twice.
		/// </summary>
		public override IEnumerable<Resource> GetResources()
		{
			var resources = new List<Resource>();

			resources.AddRange(base.GetResources());
			foreach (var child in Childs)
				resources.AddRange(child.GetResources());

			resources.AddRange(EndHover.GetResources());
			resources.AddRange(Hover.GetResources());
			resources.AddRange(EndMove.GetResources());
			resources.AddRange(Move.GetResources());
			resources.AddRange(Down.GetResources());
			resources.AddRange(Up.GetResources());
			resources.AddRange(Drag.GetResources());

			return resources;
		}

		/// <summary>
		/// The DragReceivers property returns this same list object, so edits through either name
		/// are shared; the property has no setter, but this public field can be reassigned.
		/// </summary>
		public List<DragReceiver> DragReceiversData = new List<DragReceiver>();
		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("DragReceivers")]
		[PropertyEditorDescription("DragReceivers description")]
		public List<DragReceiver> DragReceivers
		{
			get
			{
				return (DragReceiversData);
			}
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("Draggable")]
		[PropertyEditorDescription("Draggable description")]
		public Boolean Draggable
		{
			get;
			set;
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Drag")]
		[PropertyEditorDisplayName("BackAfterDrag")]
		[PropertyEditorDescription("BackAfterDrag description")]
		public Boolean BackAfterDrag
		{
			get;
			set;
		}

		[BrowsableAttribute(true)]
		[PropertyEditorCategory("Physical properties")]
		[PropertyEditorDisplayName("PassThrough")]
		[PropertyEditorDescription("PassThrough description")]
		public Boolean PassThrough
		{
			get;
			set;
		}

		protected VisualControl()
		{
			InitEvents();
		}

		protected VisualControl(Layer layer, String name):base(layer,name)
		{
			InitEvents();
		}

		/// <summary>
		/// Calling it again replaces all seven events with fresh instances and drops whatever the
		/// old ones held.
		/// </summary>
		public void InitEvents()
		{
			EndMove = new EventMotion();
			EndHover = new EventMotion();
			Hover = new EventMotion();
			Move = new EventMotion();
			Down = new EventMotion();
			Up = new EventMotion();
			Drag = new EventMotion();
		}
	}
}
