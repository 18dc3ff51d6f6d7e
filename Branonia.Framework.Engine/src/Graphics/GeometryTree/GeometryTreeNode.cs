/*
 * Builds a binary spatial tree and uses it to collect items for drawing. The constructor splits
 * its bounds in two, recursively, until depth reaches zero, and registers every node in
 * tree.AllNodes. Insert moves an item down to the deepest node whose bounds fully contain it, so
 * an item that straddles a split stays in the parent. The two Query overloads walk down from the
 * root, adding the visible items of each node that passes the frustum or bounds test. FillList
 * adds a whole subtree with no tests. InternalAdd and InternalRemove keep item.GeometryNodeId
 * matching the node that holds the item.
 */
using System.Collections.Generic;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;


namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public class GeometryTreeNode
    {
        public readonly int NodeId;
        public readonly int Level;

        private readonly Bounds _bounds;
        private readonly GeometryTreeNode[] _childs;

        private List<IGeometryItem> _items;

        public GeometryTreeNode(GeometryTree tree, Bounds bounds, int depth)
        {
            _bounds = bounds;
            // NodeId is read before the node is added, so it equals the node's index in AllNodes.
            // A parent is numbered before its children: with depth 1 the root is 0 and its
            // children are 1 and 2.
            NodeId = tree.AllNodes.Count;
            tree.AllNodes.Add(this);

            // At depth zero the node is a leaf: _childs stays null and Level stays 0.
            if (depth == 0)
                return;

            var half = bounds.GetSize();
            // The split runs across the wider dimension. Bounds of 200 by 100 use DivideX, which
            // gives two children of about 100 by 100.
            var div = half.X > half.Y ? bounds.DivideX() : bounds.DivideY();

            Level = depth;
            _childs = new[]
                {
                    new GeometryTreeNode(tree, div[0], depth - 1),
                    new GeometryTreeNode(tree, div[1], depth - 1),
                };
        }

        public void Query(Frustum bounds, IRenderList result)
        {
            // When the frustum does not include this node's bounds, the whole subtree is skipped,
            // because the children's bounds come from dividing this node's bounds.
            if (!bounds.Include(_bounds))
                return;

            if (_items != null)
            {
                for (var i = 0; i < _items.Count; i++)
                    if (_items[i].GetVisibility())
                        result.Add(_items[i]);
            }

            if (_childs == null)
                return;

            _childs[0].Query(bounds, result);
            _childs[1].Query(bounds, result);
        }

        public void Query(Bounds bounds, IRenderList result)
        {
            if (!Bounds.Cross(bounds, _bounds))
                return;

            if (_items != null)
            {
                for (var i = 0; i < _items.Count; i++)
                    if (_items[i].GetVisibility())
                        result.Add(_items[i]);
            }

            if (_childs == null)
                return;

            // Once the query bounds contain this node, they also contain both children, which are
            // divisions of it, so FillList gathers them without testing again.
            if (bounds.Contains(_bounds))
            {
                _childs[0].FillList(result);
                _childs[1].FillList(result);
            }
            else
            {
                _childs[0].Query(bounds, result);
                _childs[1].Query(bounds, result);
            }
        }

        public bool Insert(Bounds bounds, IGeometryItem item)
        {
            // Returning false lets the parent try its other child, or keep the item itself.
            if (!_bounds.Contains(bounds))
                return false;

            if (_childs != null)
            {
                if (_childs[0].Insert(bounds, item))
                    return true;

                if (_childs[1].Insert(bounds, item))
                    return true;
            }

            // Reached at a leaf, or when neither child fully contains the item's bounds.
            InternalAdd(item);
            return true;
        }

        public void FillList(IRenderList result)
        {
            if (_items != null)
            {
                for (var i = 0; i < _items.Count; i++)
                    if (_items[i].GetVisibility())
                        result.Add(_items[i]);
            }

            if (_childs == null)
                return;

            _childs[0].FillList(result);
            _childs[1].FillList(result);
        }

        /// <summary>
        /// Drops the list once it is empty, so the query loops skip this node. The item's
        /// GeometryNodeId is reset to -1 whenever this node had a list.
        /// </summary>
        public void InternalRemove(IGeometryItem item)
        {
            if (_items == null)
                return;

            _items.Remove(item);
            if (_items.Count == 0)
                _items = null;
            item.GeometryNodeId = -1;
        }

        public void InternalAdd(IGeometryItem item)
        {
            if (_items == null)
                _items = new List<IGeometryItem>();

            _items.Add(item);
            item.GeometryNodeId = NodeId;
        }

        /// <summary>
        /// Debug drawing: each node that holds items is outlined in red at z 0, and then its
        /// children are visited.
        /// </summary>
        public void Render(ICanvasParameters parameters, ICanvas canvas)
        {
            if (_items != null && _items.Count != 0)
            {
                parameters.Color = Color.Red;
                var min = _bounds.Min;
                var max = _bounds.Max;

                // Read in pairs, these eight points are the endpoints of the rectangle's four
                // sides: left, top, right and bottom.
                var edges = new[]
                    {
                        new Vector(min.x, min.y, 0), new Vector(min.x, max.y, 0), new Vector(min.x, max.y, 0),
                        new Vector(max.x, max.y, 0), 
                        new Vector(max.x, max.y, 0), 
                        new Vector(max.x, min.y, 0), new Vector(max.x, min.y, 0), new Vector(min.x, min.y, 0)
                    };

                canvas.DrawEdges(edges);
            }

            if (_childs == null)
                return;

            foreach (var child in _childs)
                child.Render(parameters, canvas);
        }

        /// <summary>
        /// Drops every item list in the subtree but keeps the nodes. Items keep their
        /// GeometryNodeId values.
        /// </summary>
        public void Clear()
        {
            _items = null;
           
            if (_childs == null)
                return;
            
            _childs[0].Clear();
            _childs[1].Clear();
        }
    }
}
