/*
 * Sorts render items by ZOrder in a binary tree over the range from _from to _to, built to a fixed
 * depth. The constructor registers each node in its owner's AllNodes list. Add sends an item down
 * to a leaf, and each leaf keeps its items in descending ZOrder. Foreach visits a node's own items
 * first, then the upper half, then the lower half. As a result, items added through Add come out
 * from highest to lowest ZOrder.
 */
using Branonia.Framework.Mathematics;
using System;
using System.Collections.Generic;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    class RenderListNode
    {
        public int NodeId;

        private float _from;
        private float _to;

        private readonly RenderListNode[] _childs;
        private List<IRenderItem> _items;

        public RenderListNode(RenderQueue ownerList, float from, float to, int depth)
        {
            NodeId = ownerList.AllNodes.Count;
            ownerList.AllNodes.Add(this);

            _from = from;
            _to = to;

            if (depth == 0)
                return;

            // The child for the upper half comes first, so Foreach yields higher ZOrder values
            // first.
            var half = (from + to) * 0.5f;
            _childs = new[]
                {
                    new RenderListNode(ownerList, half, to, depth - 1),
                    new RenderListNode(ownerList, from, half, depth - 1),
                };
        }

        public void Clear()
        {
            _items = null;

            if (_childs == null)
                return;

            _childs[0].Clear();
            _childs[1].Clear();
        }

        public void Foreach(Action<IRenderItem> action)
        {
            if (_items != null)
            {
                for (var i = 0; i < _items.Count; i++)
                    action.Invoke(_items[i]);
            }

            if (_childs == null)
                return;

            _childs[0].Foreach(action);
            _childs[1].Foreach(action);
        }

        public void Add(IRenderItem item)
        {
            if (_childs == null)
            {
                InternalAdd(item);
                return;
            }
            // Contains is inclusive, so a value equal to the midpoint goes to the upper child.
            // With a range of -1024 to 1024, a ZOrder of 0 goes to the child covering 0 to 1024.
            // An item outside the whole range fails every upper test and ends up in the lowest
            // leaf.
            if (_childs[0].Contains(item))
                _childs[0].Add(item);
            else
                _childs[1].Add(item);
        }

        public bool Contains(IRenderItem item)
        {
            return _from <= item.ZOrder && item.ZOrder <= _to;
        }

        public void InternalAdd(IRenderItem item)
        {
            if (_items == null)
                _items = new List<IRenderItem>();

            
            // Inserts before the first item with a smaller ZOrder, so an item with an equal ZOrder
            // goes after the existing equals. Example: [5, 3] plus 4 gives [5, 4, 3].
            for (var i = 0; i < _items.Count; i++)
                if (_items[i].ZOrder < item.ZOrder)
                {
                    _items.Insert(i, item);
                    return;
                }

            _items.Add(item);
        }
    }
}
