/*
 * Keeps, for each model type, a list of renderers bound to graphics managers, and for each
 * renderer one pair of canvases per object id: a graphics canvas to draw into and a picker canvas
 * for hit testing. Render creates these containers on first use, redraws them and walks the object
 * tree. UpdateTransform only moves existing canvases, and the removal methods clear and release
 * them. Lookups use the model's exact runtime type. Objects implementing IRenderUpdater bypass the
 * canvases and update themselves and the geometry tree instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Objects.Renderers;

#region Using directives

#endregion

namespace Branonia.Framework.Objects
{
    public class RenderersManager
    {
        private readonly GraphicsManager _graphicsManager;

        /// <summary>
        /// Keyed by exact model type. Each entry lists renderer and graphics manager pairs, and
        /// each pair owns the containers of the objects it drew, keyed by id.
        /// </summary>
        private readonly Dictionary<Type, List<RendererContainer>> _renderers = new Dictionary<Type, List<RendererContainer>>();
        /// <summary>
        /// One context is shared by every draw call, and Render rewrites its content, canvas,
        /// parameters and manager before each renderer call.
        /// </summary>
        private readonly RenderContext _context = new RenderContext();

        public Picker Picker;

        public RenderersManager(GraphicsManager graphicsManager)
        {
            _graphicsManager = graphicsManager;

            // Only these four model types get renderers at construction; Render ignores other
            // types until they are registered.
            RegisterObjectRenderer(typeof(TextItem), new TextRenderer(), _graphicsManager);
            RegisterObjectRenderer(typeof(SpriteItem), new SpriteRenderer(), _graphicsManager);
            RegisterObjectRenderer(typeof(Skeleton), new SkeletonRenderer(), _graphicsManager);
            RegisterObjectRenderer(typeof(ParticlesEmitter), new ParticlesRenderer(), _graphicsManager);

            Picker = new Picker(graphicsManager);
        }
        /// <summary>
        /// Collects bounds recursively from picker canvases. The item passed in contributes only
        /// through its descendants, because a canvas is read only when child is true. A root whose
        /// single child's picker bounds run from (0,0) to (10,10) returns those bounds, and a root
        /// with no drawn descendants returns null.
        /// </summary>
        public Bounds GetItemBounds(Models.Abstracts.VisualObject item, bool child = false)
        {
            if (item == null)
                return null;

            var itemContainer = GetContainer(_graphicsManager, item);
            var itemBounds = new Bounds();

            if (itemContainer != null && child)
            {
                itemBounds.Test(itemContainer.PickerCanvas.Bounds.Min);
                itemBounds.Test(itemContainer.PickerCanvas.Bounds.Max);
            }

            foreach (var childItem in item.Childs)
            {
                var childBounds = GetItemBounds(childItem, true);
                if (childBounds != null)
                {
                    itemBounds.Test(childBounds.Min);
                    itemBounds.Test(childBounds.Max);
                }
            }
            return itemBounds.IsValid() ? itemBounds : null;
        }
        #region Clear on scene switching

        public void RegisterObjectRenderer(Type modelType, IObjectRenderer renderer, GraphicsManager graphicsManager)
        {
            // A renderer is skipped only when that same instance is already listed for the same
            // graphics manager. Another instance of the same renderer class is added alongside it
            // and also draws the model.
            var list = _renderers.GetOrAdd(modelType, () => new List<RendererContainer>());
            var item = list.FirstOrDefault(t => t.GraphicsManager == graphicsManager && t.ObjectRenderer == renderer);
            if (item != null)
                return;

            list.Add(new RendererContainer(graphicsManager, renderer));
        }
        /// <summary>
        /// Moves canvases that already exist, without redrawing. A Static model with a parent takes
        /// the parent's full transform, a Static model with no parent is left as it is, and any
        /// other model takes its own. The picker canvas follows only for interactive models, and
        /// objects with no container yet are skipped.
        /// </summary>
        public void UpdateTransform(Models.Abstracts.VisualObject model)
        {
            var render = model as IRenderUpdater;
            if (render != null)
            {
                render.UpdateRender(_graphicsManager.RenderEngine);
                _graphicsManager.GeometryTree.Update((IGeometryItem)render);
                return;
            }

            var type = model.GetType();
            if (!_renderers.ContainsKey(type))
            {
                return; // model provided for rendering without registering renderer
            }

            var list = _renderers[type];
            foreach (var t in list)
            {
                if (!t.ObjectsContainers.ContainsKey(model.Id))
                {
                    continue;
                }
                var objectContainer = t.ObjectsContainers[model.Id];
                if (model.Static)
                {
                    if (model.Parent != null)
                    {
                        objectContainer.Canvas.Transform = model.Parent.GetFullTransform(true,false);

                        if (model.IsInteractive)
                        {
                            objectContainer.PickerCanvas.ChangeTransform(model.Parent.GetFullTransform(true, false));
                        }
                    }
                }
                else
                {
                    objectContainer.Canvas.Transform = model.GetFullTransform(true, false);

                    if (model.IsInteractive)
                    {
                        objectContainer.PickerCanvas.ChangeTransform(model.GetFullTransform(true, false));
                    }
                }
            }
        }
        public void Render(Models.Abstracts.VisualObject model, ContentBundle content, bool recursive = true)
        {
            var render = model as IRenderUpdater;
            if (render != null)
            {
                render.UpdateRender(_graphicsManager.RenderEngine);
                _graphicsManager.GeometryTree.Update((IGeometryItem)render);
                return;
            }

            var type = model.GetType();
            if (!_renderers.ContainsKey(type))
            {
                return; // model provided for rendering without registering renderer
            }
            var list = _renderers[type];

            _context.Content = content;

            foreach (var t in list)
            {
                var localContainer = t;
                // The container is created on the first render of this id by this renderer and
                // reused afterwards. Its graphics canvas is built from the renderer's UseTransform
                // and UseFirstZ settings.
                var objectContainer = t.ObjectsContainers.GetOrAdd(model.Id, () => new ObjectContainer(model,
                                                                          localContainer.GraphicsManager.CreateCanvas(
                                                                              t.ObjectRenderer.UseTransform, t.ObjectRenderer.UseFirstZ),
                                                                          Picker.CreateCanvas()));

                // The render queue follows the scene kind: game 0, GUI 1, splash 2. Any other
                // scene leaves the queue unchanged.
                if (model.ActualScene is GameScene)
                {
                    objectContainer.PickerCanvas.RenderQueue = objectContainer.Canvas.RenderQueue = 0;
                }
                else if (model.ActualScene is GuiScene)
                {
                    objectContainer.PickerCanvas.RenderQueue = objectContainer.Canvas.RenderQueue = 1;
                }
                else if (model.ActualScene is SplashScene)
                {
                    objectContainer.PickerCanvas.RenderQueue = objectContainer.Canvas.RenderQueue = 2;
                }
                objectContainer.PickerCanvas.Id = model.Id;
                objectContainer.Model = model;
                // The graphics canvas is cleared and redrawn from scratch on every call, then
                // handed to the graphics manager for reordering.
                objectContainer.Canvas.Clear();
                _context.Canvas = objectContainer.Canvas;
                _context.Parameters = objectContainer.Canvas;
                _context.RenderersManager = this;
                t.ObjectRenderer.Render(_context, objectContainer.Model);
                _graphicsManager.ReorderCanvas(objectContainer.Canvas);

                // The picker canvas is redrawn with empty parameters, so only geometry counts
                // there. This happens only outside play mode or when the model accepts user
                // interactions; otherwise the picker canvas keeps its previous contents.
                if (!model.Package.PlayMode || model.UserInteractions)
                {
                    objectContainer.Canvas.Name = objectContainer.Model.Name;
                    _context.Canvas = objectContainer.PickerCanvas;
                    _context.Parameters = CanvasPureParameters.Empty;
                    objectContainer.PickerCanvas.Clear();
                    t.ObjectRenderer.Render(_context, objectContainer.Model);
                    objectContainer.PickerCanvas.Apply();
                }

                // A parent that asks to be redrawn with its children is rendered again without
                // recursion, since recursion would revisit this child. This runs once per renderer
                // in the list.
                if (model.Parent != null && model.Parent.GetRenderOnChildsRender())
                {
                    Render(model.Parent, content, false);
                }
            }

            // Children are rendered after the model itself. IRenderUpdater objects returned
            // earlier, so their children are not visited here.
            if (recursive)
                foreach (var child in model.Childs)
                    Render(child, content);
        }

        /// <summary>
        /// Releases every canvas of every registered type, renderer and object. Keys are collected
        /// first and removed afterwards, because a Dictionary cannot change while it is being
        /// enumerated.
        /// </summary>
        public void RemoveAllRenderResources(Func<Models.Abstracts.VisualObject, bool> l = null)
        {
            foreach (var type in _renderers)
            {
                foreach (var list in type.Value)
                {
                    var names = new List<string>();
                    foreach (var objectContainer in list.ObjectsContainers)
                    {
                        objectContainer.Value.Canvas.Clear();
                        Picker.RemoveCanvas(objectContainer.Value.PickerCanvas);
                        list.GraphicsManager.RemoveCanvas(objectContainer.Value.Canvas);
                        names.Add(objectContainer.Key);
                    }
                    foreach (var n in names)
                        list.ObjectsContainers.Remove(n);
                }
            }
        }

    
        /// <summary>
        /// Returns the container of the first renderer for the model's exact type that is bound to
        /// the given manager and has drawn this id, or null. A subclass with no registration of its
        /// own gets null.
        /// </summary>
        public ObjectContainer GetContainer(GraphicsManager manager, Models.Abstracts.BasicObject model)
        {
            var type = model.GetType();
            if (!_renderers.ContainsKey(type))
            {
                return null; // model provided for rendering without registering renderer
            }

            var list = _renderers[type];
            foreach (var t in list)
            {
                ObjectContainer container;                
                if (t.GraphicsManager == manager && t.ObjectsContainers.TryGetValue(model.Id, out container))
                {
                    return container;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the model's canvases from every renderer that drew it, then does the same for
        /// all descendants. IRenderUpdater objects are taken out of the geometry tree instead, and
        /// their descendants are still visited.
        /// </summary>
        public void RemoveRenderResources(Models.Abstracts.VisualObject model)
        {
            var render = model as IRenderUpdater;
            if (render != null)
            {
                _graphicsManager.GeometryTree.Delete((IGeometryItem)render);
                foreach (var child in model.Childs)
                    RemoveRenderResources(child);
                return;
            }

            var type = model.GetType();
            if (!_renderers.ContainsKey(type))
            {
                return; // model provided for rendering without registering renderer
            }

            var list = _renderers[type];
            foreach (var t in list)
            {
                if (!t.ObjectsContainers.ContainsKey(model.Id))
                {
                    continue;
                }
                var container = t.ObjectsContainers[model.Id];

                // The canvas is cleared, the picker canvas unregistered, the graphics canvas
                // removed, and then the container forgotten, so a later Render builds fresh ones.
                container.Canvas.Clear();
                Picker.RemoveCanvas(container.PickerCanvas);
                t.GraphicsManager.RemoveCanvas(container.Canvas);

                t.ObjectsContainers.Remove(model.Id);
            }
            foreach (var child in model.Childs)
                RemoveRenderResources(child);
        }
    }
    #endregion


    /// <summary>
    /// Binds one object renderer to one graphics manager and holds the containers it created, keyed
    /// by object id.
    /// </summary>
    public class RendererContainer
    {
        public GraphicsManager GraphicsManager;
        public IObjectRenderer ObjectRenderer;

        public Dictionary<string, ObjectContainer> ObjectsContainers = new Dictionary<string, ObjectContainer>();

        public RendererContainer(GraphicsManager graphicsManager, IObjectRenderer objectRenderer)
        {
            GraphicsManager = graphicsManager;
            ObjectRenderer = objectRenderer;
        }
    }

    /// <summary>
    /// Holds the two canvases of one drawn object and is set as the graphics canvas's
    /// VisibilityController, answering with the model's visibility.
    /// </summary>
    public class ObjectContainer:IVisibilityController
    {
        public Models.Abstracts.BasicObject Model;
        public GraphicsCanvas Canvas;
        public PickerCanvas PickerCanvas;

        public ObjectContainer(Models.Abstracts.BasicObject model, GraphicsCanvas canvas, PickerCanvas pickerCanvas)
        {
            Model = model;
            Canvas = canvas;
            Canvas.VisibilityController = this;

            PickerCanvas = pickerCanvas;
        }


        public bool IsVisible {
            // Models that are not a VisualObject count as always visible.
            get { return !(Model is Models.Abstracts.VisualObject) || ((Models.Abstracts.VisualObject)Model).IsVisible; }
        }
        public string GetName()
        {
            return Model.Name;
        }
    }
}
