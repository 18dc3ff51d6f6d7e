/*
 * A node in a scene's layer tree: each layer holds child layers and visual objects, and has a
 * Parent that is null at the top, where the scene acts as the container. Reset, SaveLocalState,
 * Foreach and GetResources walk child layers first and then objects, while the searches by name
 * and Id check objects first and then layers. Every add, insert and remove raises one pair of
 * package events before the list changes and another pair after it. Locking and visibility are
 * combined up the chain through ParentContainer. Package and ActualScene both come from Scene, so
 * Scene must be set before any add or remove.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models
{
    /// <summary>
    /// Слой
    /// </summary>
    public class Layer : BasicSceneObject, ILayersList, IObjectsList, ILayerEditorObject
    {
        public float Time;

        /// <summary>Сцена</summary>
        public BasicScene Scene;

        /// <summary>Слои</summary>
        public List<Layer> Layers = new List<Layer>();
        
        /// <summary>Родительский слой</summary>
        public Layer Parent;

        /// <summary>Пользовательские объекты</summary>
        public List<VisualObject> Objects = new List<VisualObject>();

		private readonly List<BasicObject> _updateObjects = new List<BasicObject>();
		private readonly List<Action> _oneTimeActions = new List<Action>();

        /// <summary>
        /// Unlike the named constructors, this one leaves Visible false and Scene null, so reading
        /// Package fails until Scene is assigned.
        /// </summary>
        public Layer()
        {
        }

        /// <summary>Создает слой с указанным именем</summary>
        /// <param name="scene">Сцена</param>
        /// <param name="name">Имя слоя</param>
        public Layer(BasicScene scene, string name)
            : base(name)
        {
            Visible = true;
            Locked = false;
            Scene = scene;
        }

        /// <summary>Создает вложенный слой с указанным именем</summary>
        /// <param name="scene">Сцена</param>
        /// <param name="parent">Родительский слой</param>
        /// <param name="name">Имя слоя</param>
        public Layer(BasicScene scene, Layer parent, string name)
            : this(scene, name)
        {
            Scene = scene;
            // Only sets the link; the new layer is not put into the parent's Layers list here,
            // whereas AddLayer(string) does both.
            Parent = parent;
        }

        /// <summary>Возвращает пути к родительским слоям от корня</summary>
        /// <returns>Возвращает пути к родительским слоям от корня</returns>
        public Layer[] GetParentListPath()
        {
            // Stack.ToArray returns the last pushed item first, so the root comes first: for C
            // under B under A the result is [A, B], without this layer.
            Stack<Layer> result = new Stack<Layer>();

            Layer p = Parent;
            while (p != null)
            {
                result.Push(p);
                p = p.Parent;
            }
            return result.ToArray();
        }

        /// <summary>Возвращает пути от корня к родительскому слою</summary>
        /// <returns>Возвращает пути от корня к родительскому слою</returns>
        public Layer[] GetListPath()
        {
            Stack<Layer> result = new Stack<Layer>();

            // Same walk as GetParentListPath, but this layer is pushed first and so ends up last:
            // C under B under A gives [A, B, C].
            result.Push(this);
            Layer p = Parent;
            while (p != null)
            {
                result.Push(p);
                p = p.Parent;
            }
            return result.ToArray();
        }

        #region Actions

        /// <summary>Инициализирует состояние объекта</summary>
        public override void Reset()
        {

            base.Reset();
            // Child layers are reset after the base state, and the objects after all child layers.
            foreach (Layer layer in Layers)
            {
                layer.Reset();
            }
            foreach (VisualObject visualObject in Objects)
            {
                visualObject.Reset();
            }

        }

        /// <summary>Сохраняет текущее состояние локального состояния объекта</summary>
        public override void SaveLocalState()
        {
            base.SaveLocalState();
            foreach (Layer layer in Layers)
            {
                layer.SaveLocalState();
            }
            foreach (VisualObject visualObject in Objects)
            {
                visualObject.SaveLocalState();
            }
		}

        #endregion

        /// <summary>Пакет данных</summary>
		[Browsable(false)]
        public override DataPackage Package
        {
            get { return Scene.OwnerPackage; }
        }

        /// <summary>Активная сцена</summary>
		[Browsable(false)]
        public override BasicScene ActualScene
        {
            get { return Scene; }
        }

        /// <summary>Находит объект по указанному имени</summary>
        /// <param name="objectName">Имя объекта</param>
        /// <returns>Найденный объект с указанным именем</returns>
        public VisualObject FindObjectByName(string objectName)
        {
            // Depth-first: each object and its descendants are searched before the next object,
            // and child layers only after all objects; the first match wins when names repeat.
            foreach (VisualObject visualObject in Objects)
            {
                if (visualObject.Name == objectName)
                    return visualObject;
                VisualObject ch = visualObject.FindObjectByName(objectName);
                if (ch != null)
                    return ch;
            }

            foreach (Layer layer in Layers)
            {
                VisualObject ch = layer.FindObjectByName(objectName);
                if (ch != null)
                    return ch;
            }
            return null;
        }
        #region Properties

        /// <summary>Показывать или скрывать объект</summary>
        [PropertyEditorDisplayName("Visible")]
        [PropertyEditorDescription("Visible description")]
        [PropertyEditorCategory("Global information")]
        [Browsable(true)]
        public bool Visible { get; set; }

        /// <summary>Блокировать или разблокировать объект</summary>
        [PropertyEditorDisplayName("Locked")]
        [PropertyEditorDescription("Locked description")]
        [PropertyEditorCategory("Global information")]
        [Browsable(true)]
        public bool Locked { get; set; }

		[Browsable(false)]
        public ILayersList ParentContainer
        {
            // The parent layer, or the scene for a top-level layer; the cast gives both operands
            // of ?? the same type.
            get { return Parent ?? (ILayersList) Scene; }
        }

		[Browsable(false)]
        public bool IsLocked
        {
            get
            {
                // Null only for a top-level layer with no scene. Otherwise a lock on this layer or
                // on any container up to the scene locks it.
                if (ParentContainer == null) return false;
                return Locked || ParentContainer.IsLocked;
            }
        }

		[Browsable(false)]
        public bool IsVisible
        {
            get
            {
                // Visible only if this layer and every container up to the scene are visible; with
                // no container it counts as visible.
                if (ParentContainer == null) return true;
                return Visible && ParentContainer.IsVisible;
            }
        }

        [Browsable(false)]
        IObjectsList IObjectsList.ParentContainer
        {
            // Through the IObjectsList interface a layer reports no container, unlike the
            // ILayersList property above.
            get { return null; }
        }

        #endregion

        /// <summary>Обновляет состояние объекта</summary>
        /// <param name="time">Текущее время</param>
        public override void Update(float time)
        {
        }

        /// <summary>
        /// Collects only from child layers and objects, recursively; base.GetResources is not
        /// called.
        /// </summary>
        public override IEnumerable<Resource> GetResources()
        {
            List<Resource> list = new List<Resource>();

            foreach (Layer layer in Layers)
            {
                list.AddRange(layer.GetResources());
            }
            foreach (var visualObject in Objects)
            {
                list.AddRange(visualObject.GetResources());
            }

            return list;
        }
        #region Objects
		/// <summary>Добавляет пользовательский объект</summary>
		/// <param name="value">Добавляемый объект</param>
		public void AddObject(VisualObject value)
		{
            // Add and AddOrRemove are raised before the object joins the list, and Added and
            // AddedOrRemoved after it. The same pattern holds in all the insert and remove methods
            // below.
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Add, Package.Delegate.VisualObject.AddOrRemove);
            // Sets the owning layer; the object is not removed from any layer it was in before.
            value.Layer = this;
			Objects.Add(value);
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Added, Package.Delegate.VisualObject.AddedOrRemoved);
		}

        public void InsertAfter(VisualObject position, VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Add, Package.Delegate.VisualObject.AddOrRemove);
            value.Layer = this;
            // When position is not in the list, IndexOf gives -1, so the object goes in at index
            // 0.
            Objects.Insert(Objects.IndexOf(position) + 1, value);
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Added, Package.Delegate.VisualObject.AddedOrRemoved);
        }

        public void InsertBefore(VisualObject position, VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Add, Package.Delegate.VisualObject.AddOrRemove);
            int index = Objects.IndexOf(position);
            // A missing position also puts the object at the front.
            if (index < 0) index = 0;
            value.Layer = this;
            Objects.Insert(index, value);
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Added, Package.Delegate.VisualObject.AddedOrRemoved);
        }

        /// <summary>Удаляет пользовательский объект</summary>
        /// <param name="value">Удаляемый объект</param>
        public void RemoveObject(VisualObject value)
        {
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Remove, Package.Delegate.VisualObject.AddOrRemove);
            // The object's Layer field is left pointing at this layer.
            Objects.Remove(value);
            Package.RiseEvents(this, value, Package.Delegate.VisualObject.Removed, Package.Delegate.VisualObject.AddedOrRemoved);
        }

        /// <summary>Определяет местоположение объекта</summary>
        /// <param name="value">Искомый объект</param>
        /// <returns>Index of the object counted after the layers</returns>
        public int IndexOf(VisualObject value)
        {
            // Objects are counted after the layers: with 2 child layers, the first object gives 2.
            return Layers.Count + Objects.IndexOf(value);
        }

        #endregion

        #region Layers

        /// <summary>Добавляет слой с указанным именем</summary>
        /// <param name="layerName">Наименование добавляемого слоя</param>
        /// <returns>Добавленный слой</returns>
        public Layer AddLayer(string layerName)
		{
			// The new layer gets this layer's scene and this layer as its parent, so Package is
			// ready before the events are raised.
			Layer layer = new Layer(Scene, this, layerName);
            Package.RiseEvents(this, layer, Package.Delegate.Layer.Add, Package.Delegate.Layer.AddOrRemove);
			Layers.Add(layer);
            Package.RiseEvents(this, layer, Package.Delegate.Layer.Added, Package.Delegate.Layer.AddedOrRemoved);
            return layer;
		}

		/// <summary>Добавляет слой</summary>
		/// <param name="value">Добавляемый слой</param>
		public void AddLayer(Layer value)
		{
            Package.RiseEvents(this, value, Package.Delegate.Layer.Add, Package.Delegate.Layer.AddOrRemove);
            // Only Parent is updated; the layer's Scene stays as it was.
            value.Parent = this;
            Layers.Add(value);
            Package.RiseEvents(this, value, Package.Delegate.Layer.Added, Package.Delegate.Layer.AddedOrRemoved);
		}

        public void InsertAfter(Layer position, Layer value)
        {
            Package.RiseEvents(this, value, Package.Delegate.Layer.Add, Package.Delegate.Layer.AddOrRemove);
            value.Parent = this;
            // A position not in the list gives index 0, so the layer goes at the front.
            Layers.Insert(Layers.IndexOf(position) + 1, value);
            Package.RiseEvents(this, value, Package.Delegate.Layer.Added, Package.Delegate.Layer.AddedOrRemoved);
        }

        public void InsertBefore(Layer position, Layer value)
        {
            Package.RiseEvents(this, value, Package.Delegate.Layer.Add, Package.Delegate.Layer.AddOrRemove);
            int index = Layers.IndexOf(position);
            // A missing position is clamped to 0, so the layer goes at the front.
            if (index < 0) index = 0;
            value.Parent = this;
            Layers.Insert(index, value);
            Package.RiseEvents(this, value, Package.Delegate.Layer.Added, Package.Delegate.Layer.AddedOrRemoved);
        }

        /// <summary>Удаляет слой</summary>
        /// <param name="layer">Удаляемый слой</param>
        public void RemoveLayer(Layer layer)
        {
            Package.RiseEvents(this, layer, Package.Delegate.Layer.Remove, Package.Delegate.Layer.AddOrRemove);
            // The removed layer keeps its Parent link.
            Layers.Remove(layer);
            Package.RiseEvents(this, layer, Package.Delegate.Layer.Removed, Package.Delegate.Layer.AddedOrRemoved);
        }

        /// <summary>Определяет местоположение добавляемого слоя</summary>
        /// <param name="value">Искомый объект</param>
        /// <returns>Find index object or -1 if not found</returns>
        public int IndexOf(Layer value)
        {
            return Layers.IndexOf(value);
        }

        #endregion

        #region Remove

        /// <summary>Удаляет слой</summary>
		public void Remove()
		{
			// A top-level layer is removed through the scene, a nested one through its parent
			// layer.
			ParentContainer.RemoveLayer(this);
		}
		#endregion

        /// <summary>Выполняет указанное действие для каждого объекта</summary>
        /// <param name="action">Выполняемое действие</param>
        public void Foreach(Action<BasicObject> action)
        {
            // Pre-order: this layer first, then each child layer's whole subtree, then each
            // object's subtree.
            action(this);
            foreach (Layer layer in Layers)
			{
                layer.Foreach(action);
			}
            foreach (VisualObject visualObject in Objects)
			{
                visualObject.Foreach(action);
			}
		}

        /// <summary>Finds object by specified Id</summary>
        /// <param name="objectName">Object Id</param>
        /// <returns>Object wit specified Id</returns>
        public VisualObject FindObjectById(string objectName)
        {
            // Same search order as FindObjectByName, comparing Id instead of Name.
            foreach (VisualObject visualObject in Objects)
            {
                if (visualObject.Id == objectName) return visualObject;
                VisualObject ch = visualObject.FindObjectById(objectName);
                if (ch != null) return ch;
            }

            foreach (Layer layer in Layers)
            {
                VisualObject ch = layer.FindObjectById(objectName);
                if (ch != null) return ch;
            }
            return null;
        }

    }
}
