/*
 * Components attach to a scene object through the Object field and borrow its package and scene.
 * The generic form adds a typed Source view and no-op resource callbacks that subclasses may
 * override.
 */
using System;
using System.ComponentModel;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;

namespace Branonia.Framework.Objects.Models.Components
{
	public abstract class ObjectComponent : BasicSceneObject
	{

		public BasicSceneObject Object;

		[BrowsableAttribute(false)]
		public override DataPackage Package
		{
			get
			{
				// Package tolerates a missing owner and returns null, while ActualScene below
				// dereferences Object and needs it set.
				if (Object == null)
					return null;
				return (Object.Package);
			}
		}

		[BrowsableAttribute(false)]
		public override BasicScene ActualScene
		{

			get
			{
				return (Object.ActualScene);
			}
		}

		public abstract Type[] GetSupportedClasses();

		public abstract void OnRemoveResource(Resource resource);

		public abstract void OnUpdateResource(Resource resource);

		protected ObjectComponent()
		{

		}
		protected ObjectComponent(string name)
			: base(name)
		{
		}
	}

	public abstract class ObjectComponent<T> : ObjectComponent where T: BasicSceneObject
	{
		[BrowsableAttribute(false)]
		public T Source
		{
			get
			{
				// The as cast yields null when the owner is not a T, so Source may be null even
				// when Object is set.
				return (Object as T);
			}
		}

		protected ObjectComponent()
		{

		}
		protected ObjectComponent(string name)
			: base(name)
		{
		}

		public override void OnRemoveResource(Resource resource)
		{

		}

		public override void OnUpdateResource(Resource resource)
		{

		}
	}
 }
