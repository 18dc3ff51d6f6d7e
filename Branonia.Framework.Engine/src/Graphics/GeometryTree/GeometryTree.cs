/*
 * Spatial index that passes inserts, queries and rendering to a root node. The root covers a cube
 * or a given box and is subdivided to the given depth. Delete uses the item's GeometryNodeId as an
 * index into AllNodes, so removal goes straight to the node that holds the item without searching.
 * Each query clears the render list first, so the list holds only what that query found.
 */
using System.Collections.Generic;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public class GeometryTree : IGeometryTree
    {
        private readonly GeometryTreeNode _root;

        internal List<GeometryTreeNode> AllNodes = new List<GeometryTreeNode>();

        /// <summary>
        /// A size of 100 gives a cube from -50 to 50 on each axis, centred on the origin.
        /// </summary>
        public GeometryTree(float size, int depth)
            : this(new Branonia.Framework.Mathematics.Geometry.Bounds(new Vector(-size * 0.5f, -size * 0.5f, -size * 0.5f), new Vector(size * 0.5f, size * 0.5f, size * 0.5f)), depth)
        {
        }

        public GeometryTree(Branonia.Framework.Mathematics.Geometry.Bounds bounds, int depth)
        {
            _root = new GeometryTreeNode(this, bounds, depth);
        }

        public void Render(ICanvasParameters parameters, ICanvas canvas)
        {
            _root.Render(parameters, canvas);
        }

        public void Query(Branonia.Framework.Mathematics.Geometry.Bounds bounds, IRenderList list)
        {
            list.Clear();
            _root.Query(bounds, list);
        }

        public void Query(Frustum bounds, IRenderList list)
        {
            list.Clear();
            _root.Query(bounds, list);
        }

        public void Insert(IGeometryItem geometryItem)
        {
            _root.Insert(geometryItem.GetBounds(), geometryItem);
        }

        /// <summary>
        /// Deletes and then reinserts with the item's current bounds, so it still works after the
        /// item has moved.
        /// </summary>
        public void Update(IGeometryItem geometryItem)
        {
            Delete(geometryItem);
            Insert(geometryItem);
        }

        public void Delete(IGeometryItem geometryItem)
        {
            int nodeId = geometryItem.GeometryNodeId;
            // A negative node id marks an item that is not in the tree, so deleting it does
            // nothing.
            if (nodeId < 0)
            {
                return;
            }
            AllNodes[nodeId].InternalRemove(geometryItem);
        }

        public void Clear()
        {
            _root.Clear();
        }

        /// <summary>
        /// Debug rendering is the same as normal rendering.
        /// </summary>
        public void DebugRender(ICanvasParameters parameters, ICanvas canvas)
        {
            Render(parameters, canvas);
        }
    }
}
