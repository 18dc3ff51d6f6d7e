/*
 * Owns the canvases and runs two drawing paths each frame. Render first queries the geometry tree
 * with the camera bounds into RenderList. It then builds and draws batches for render queues 0 to
 * 2 with the sprite-batch effect, counting draw calls. After that it draws the canvases, queue by
 * queue. Within a queue, layers go in ascending ZOrderKey, which is the negated rounded Z, so
 * canvases with larger Z draw first. ReorderCanvas keeps each canvas filed in the right ZLayer,
 * and the Driver setter must run before effects are requested.
 */
using System.Collections.Generic;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Engine.Graphics.RenderEngine;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Engine.Graphics
{
    public class GraphicsManager
    {
        public const int MinQueue = 0;
        public const int MaxQueue = 1000;

        private IRenderDriver _driver;
        public bool DebugRender;
        private readonly List<GraphicsCanvas> _graphicsCanvases = new List<GraphicsCanvas>();
        public IGeometryTree GeometryTree = new Branonia.Framework.Engine.Graphics.GeometryTree.GeometryTree(16384, 0);
        /// <summary>
        /// With size 1024 and depth 0, each RenderQueue's tree is a single leaf spanning -1024 to
        /// 1024, so all its items are sorted in one list.
        /// </summary>
        public IRenderList RenderList = new RenderList(1024, 0);
        /// <summary>
        /// Indexed by a canvas's RenderQueue, from 0 to 1000 inclusive. Entries are created on
        /// first use.
        /// </summary>
        public SortedList<float, ZLayer>[] RenderQueue = new SortedList<float, ZLayer>[GraphicsManager.MaxQueue + 1];
        public RenderEngine.RenderEngine RenderEngine = new RenderEngine.RenderEngine();

        public IRenderDriver Driver
        {
            get { return _driver; }
            set
            {
                // The effects are created only when the first driver is assigned. Later
                // assignments replace _driver but keep those effects.
                if (_driver == null)
                {
                    Solid = RenderingFacade.Instance.Factory.CreateSolidEffect(value);
                    SpriteBatch = RenderingFacade.Instance.Factory.CreateSpriteBatchEffect(value);
                }
                _driver = value;
            }
        }

        public GraphicsCanvas CreateCanvas(bool useTransform, bool useFirstZ, int renderQueue = MinQueue)
        {
            var canvas = new GraphicsCanvas(this, useTransform, useFirstZ)
                         {
                             RenderQueue = renderQueue
                         };

            _graphicsCanvases.Add(canvas);
            return canvas;
        }

        public IEffect Solid;
        public ISpriteBatchEffect SpriteBatch;

        /// <summary>
        /// The effect that draws with the texture, made once for each texture; Solid when there is
        /// no texture.
        /// </summary>
        public IEffect GetEffect(Texture texture)
        {
            if (texture == null)
                return Solid;
            // Cached on the texture. It is created with the current _driver, so Driver must be set
            // first.
            return texture.Effect ?? (texture.Effect = RenderingFacade.Instance.Factory.CreateTextureEffect(_driver, texture.RenderTexture));
        }
        public List<Matrix> Transforms = new List<Matrix>();


        /// <summary>
        /// Works in two steps. First it takes the canvas out of the layer recorded in its keys.
        /// Then it files the canvas under its current RenderQueue and Z. Layers that become empty
        /// stay in the sorted list.
        /// </summary>
        public void ReorderCanvas(GraphicsCanvas canvas)
        {
            if (canvas.RenderQueueKey >=0)
            {
                if (RenderQueue[canvas.RenderQueueKey] == null)
                    RenderQueue[canvas.RenderQueueKey] = new SortedList<float, ZLayer>();
                var queue = RenderQueue[canvas.RenderQueueKey];
                if (MathF.IsValid(canvas.ZOrderKey) && queue.ContainsKey(canvas.ZOrderKey))
                {
                    var zLayer = queue[canvas.ZOrderKey];
                    zLayer.Canvases.Remove(canvas);
                }

                canvas.RenderQueueKey = -1;
                canvas.ZOrderKey = 1e+10f;
            }
            if (canvas.RenderQueue >=0)
            {
                if (RenderQueue[canvas.RenderQueue] == null)
                    RenderQueue[canvas.RenderQueue] = new SortedList<float, ZLayer>();
                var queue = RenderQueue[canvas.RenderQueue];
                // A canvas whose Z fails this check stays unfiled, with RenderQueueKey at -1, and
                // Render does not draw it.
                if (MathF.IsValid(canvas.Z)) 
                {
                    canvas.RenderQueueKey = canvas.RenderQueue;
                    // Z is rounded to three decimals and negated: Z 2.3456 becomes key -2.346.
                    // Canvases whose Z values round alike share a layer.
                    canvas.ZOrderKey = -MathF.Round(canvas.Z * 1000) / 1000;
                    if (!queue.ContainsKey(canvas.ZOrderKey))
                        queue.Add(canvas.ZOrderKey, new ZLayer());
                    var zLayer = queue[canvas.ZOrderKey];
                    zLayer.Canvases.Add(canvas);
                }
            }
        }

        /// <summary>
        /// Leaves identity as the only entry, at index 0.
        /// </summary>
        public void ClearTransforms()
        {
            Transforms.Clear();
            Transforms.Add(Matrix.Identity);
        }

        public void Render(IRenderDriver driver, CameraBase camera)
        {
            var transforms = Transforms.ToArray();
            var calls = 0;
            GeometryTree.Query(camera.Bounds, this.RenderList);

            // Only render queues 0, 1 and 2 of RenderList are drawn. Before each one, the driver
            // is cleared with argument 1 and its projection is set again.
            for (int i = 0; i < 3; i++)
            {
                var renderQueue = RenderList.GetRenderQueue(i);

                if (renderQueue == null)
                    continue;

                renderQueue.BuildBatchRender();
                driver.Clear(1);
                driver.ProjectionTransform = camera.Transform;

                for (int j = 0; j < renderQueue.BatchCount; j++)
                {
                    var batch = renderQueue.GetBatchRender(j);
                    // The static HighlightLevel is passed as its absolute value.
                    batch.Render(driver, SpriteBatch, camera, MathF.Abs(HighlightLevel), transforms);
                    calls++;
                }
            }
            Statistics.Instance.Rendering.DrawCalls = calls;

            List<string> visibles = new List<string>();


            // Canvases draw after the batched geometry, in order of queue index, then ascending
            // key. Within a layer they draw in the order they were added.
            foreach (var grouped in RenderQueue)
            {
                if (grouped != null)
                {
                    driver.Clear(1);
                    driver.ProjectionTransform = camera.Transform;
                    SortedList<float, ZLayer> sorted = grouped;
                    foreach (var zLayers in sorted)
                    {
                        foreach (var layer in zLayers.Value.Canvases)
                        {
                            layer.Render(driver);
                            if (layer.VisibilityController != null && layer.VisibilityController.IsVisible)
                                visibles.Add(layer.VisibilityController.GetName());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every GraphicsManager.
        /// </summary>
        public static float HighlightLevel;

        public void RemoveCanvases()
        {
            // Layer lists are emptied before each canvas is cleared.
            foreach (var grouped in RenderQueue)
            {
                if (grouped != null)
                {
                    SortedList<float, ZLayer> sorted = grouped;
                    sorted.Clear();
                }
            }
            foreach (GraphicsCanvas graphicsCanvas in _graphicsCanvases)
            {
                // Setting the key to -1 makes the ReorderCanvas call inside Clear skip its lookup
                // in the lists that were just emptied.
                graphicsCanvas.RenderQueueKey = -1;
                graphicsCanvas.Clear();
            }
            _graphicsCanvases.Clear();
        }

        public void RemoveCanvas(GraphicsCanvas graphicsCanvas)
        {
            // Clear releases the canvas's objects and re-files it through ReorderCanvas before it
            // leaves the list.
            graphicsCanvas.Clear();
            _graphicsCanvases.Remove(graphicsCanvas);
        }

        public void ReleaseResources()
        {
            Solid.ReleaseRenderResources();
        }
    }

    /// <summary>
    /// Canvases that share one rounded Z key within one render queue. ToString reports how many
    /// there are.
    /// </summary>
    public class ZLayer
    {
        public List<GraphicsCanvas> Canvases = new List<GraphicsCanvas>();
        public float Z;

        public override string ToString()
        {
            return "" + Canvases.Count;
        }
    }
}
