/*
 * Sorts render items into RenderQueue objects chosen by each item's RenderQueue index. Every queue
 * is created on first use with the same size and depth. _existingQueue records the created queues,
 * so Clear and ReleaseRenderResources visit only those. Clear empties the queues but keeps them
 * for the next frame.
 */
using System.Collections.Generic;
using Branonia.Framework.Mathematics;


namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    class RenderList:IRenderList
    {
        public const int MaxQueue = 1000;
        
        private readonly float _size;
        private readonly int _depth;
        /// <summary>
        /// Has MaxQueue + 1 slots, so indices 0 to 1000 inclusive are valid. Any other RenderQueue
        /// value throws on Add.
        /// </summary>
        private readonly RenderQueue[] _renderQueue = new RenderQueue[MaxQueue + 1];
        private readonly List<RenderQueue> _existingQueue = new List<RenderQueue>();

        public RenderList(float size, int depth)
        {
            _size = size;
            _depth = depth;
        }

        public void Clear()
        {
            for (var i = 0; i < _existingQueue.Count; i++)
                _existingQueue[i].Clear();
        }

        public void Add(IRenderItem item)
        {
            var queueIndex = item.RenderQueue;
            // First use of an index creates its queue and records it for Clear and
            // ReleaseRenderResources.
            if (_renderQueue[queueIndex] == null)
            {
                _renderQueue[queueIndex] = new RenderQueue(_size, _depth);
                _existingQueue.Add(_renderQueue[queueIndex]);
            }
            _renderQueue[queueIndex].Add(item);
        }

        public IRenderQueue GetRenderQueue(int i)
        {
            // Returns null for an index that has never received an item.
            return _renderQueue[i];
        }

        public void ReleaseRenderResources()
        {
            foreach (var queue in _existingQueue)
                queue.ReleaseRenderResources();
        }
    }
}
