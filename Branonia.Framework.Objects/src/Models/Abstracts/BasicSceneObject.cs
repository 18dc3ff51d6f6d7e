/*
 * Base for scene objects that own a list of named components. Components can be looked up by type
 * and name, created by reflection, or removed, with package events raised before and after each
 * change to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;

namespace Branonia.Framework.Objects.Models.Abstracts
{
    public abstract class BasicSceneObject : BasicObject
    {
        public abstract BasicScene ActualScene { get; }

        protected BasicSceneObject()
        {
        }

        protected BasicSceneObject(string name) : base(name)
        {
        }

        public List<ObjectComponent> Components = new List<ObjectComponent>();

        /// <summary>
        /// Matches the exact type or any subclass together with the name, returning the first match
        /// in list order, or null when none matches.
        /// </summary>
        public T FindComponent<T>(string name) where T : ObjectComponent
        {
            T component =
                (T)Components.FirstOrDefault(c => (c.GetType().IsSubclassOf(typeof(T)) || c.GetType() == typeof(T))
                                                  && c.Name == name);
            return component;
        }


        public ObjectComponent AddComponent(Type type, string name)
        {

            // Returns null for types that do not derive from ObjectComponent, are abstract, or
            // lack a parameterless constructor, so no events fire for them.
            if (!type.IsSubclassOf(typeof(ObjectComponent)) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;

            ObjectComponent component = Activator.CreateInstance(type) as ObjectComponent;
            if (component == null) return null;

            component.Name = name;
            component.Object = this;

            // The Add events fire before insertion and the Added events after it, so handlers see
            // the list both before and after the change.
            Package.RiseEvents(null, component, Package.Delegate.Component.Add, Package.Delegate.Component.AddOrRemove);

            Components.Add(component);

            Package.RiseEvents(null, component, Package.Delegate.Component.Added,
                          Package.Delegate.Component.AddedOrRemoved);
            return component;
        }

        public T AddComponent<T>(string name) where T : ObjectComponent
        {
            return AddComponent(typeof(T), name) as T;
        }

        public void RemoveComponent(ObjectComponent component)
        {
            Package.RiseEvents(null, component, Package.Delegate.Component.Remove, Package.Delegate.Component.AddOrRemove);

            Components.Remove(component);

            Package.RiseEvents(null, component, Package.Delegate.Component.Removed, Package.Delegate.Component.AddedOrRemoved);

            // The owner is cleared only after the Removed events, so their handlers can still
            // reach it.
            component.Object = null;
        }
    }
}
