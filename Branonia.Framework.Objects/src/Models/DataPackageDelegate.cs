/*
 * Groups one editing delegate per object category (scenes, layers, visual objects, data packages,
 * components, everything else), plus a sound-player delegate and handler slots for scene switching
 * and variable save and load. GetDelegate takes a runtime type and picks the matching delegate, so
 * callers can reach the right handler set without knowing the category in advance.
 */
using System;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Scenes;

namespace Branonia.Framework.Objects.Models
{
	public class DataPackageDelegate
	{
		public SoundPlayerDelegate PlayerDelegate = new SoundPlayerDelegate();
		
		public ObjectsEditingDelegate<BasicScene> Scene = new ObjectsEditingDelegate<BasicScene>();
		public ObjectsEditingDelegate<Layer> Layer = new ObjectsEditingDelegate<Layer>();
		public ObjectsEditingDelegate<VisualObject> VisualObject = new ObjectsEditingDelegate<VisualObject>();
		public ObjectsEditingDelegate<DataPackage> DataPackage = new ObjectsEditingDelegate<DataPackage>();
		public ObjectsEditingDelegate<ObjectComponent> Component = new ObjectsEditingDelegate<ObjectComponent>();
		/// <summary>
		/// Catch-all for any type that matches none of the checks in GetDelegate(Type), including
		/// plain Object.
		/// </summary>
		public ObjectsEditingDelegate<Object> Others = new ObjectsEditingDelegate<Object>();
		
		public EventHandler<ChangeCurrentEventArgs> CurrentSceneChange; 
		public EventHandler<ChangeCurrentEventArgs> CurrentSceneChanged; 
		
		public ChangeHandler<Variables> SaveVariables;
		public ChangeHandler<Variables> LoadVariables;
		
		public ObjectsEditingDelegate<T> GetDelegate<T> ()
			where T : BasicObject
		{
			// The as-cast yields null when the chosen delegate is not of exactly type T: for a
			// subclass of BasicScene the lookup returns Scene, an ObjectsEditingDelegate of
			// BasicScene, so the result is null.
			return GetDelegate(typeof(T)) as ObjectsEditingDelegate<T>;
		}
		
		public IObjectsEditingDelegate GetDelegate (Type type)
		{
			if(type == typeof(BasicScene) || type.IsSubclassOf(typeof(BasicScene)))
			{
				return Scene;
			}
			else if(type == typeof(Layer))
			{
				return Layer;
			}
			else if(type == typeof(VisualObject) || type.IsSubclassOf(typeof(VisualObject)))
			{
				return VisualObject;
			}
			else if(type == typeof(ObjectComponent) || type.IsSubclassOf(typeof(ObjectComponent)))
			{
				return Component;
			}
			else if(type == typeof(DataPackage))
			{
				return DataPackage;
			}
			
			return Others;
		}
	}
}
