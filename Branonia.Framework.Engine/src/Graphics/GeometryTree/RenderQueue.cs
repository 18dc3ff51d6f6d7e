/*
 * Keeps a RenderListNode tree spanning -size to size that orders items by ZOrder, and turns those
 * items into draw batches. BuildBatchRender walks the items in tree order and appends the vertices
 * of each visible batch item to the current BatchRender. It starts the next batch whenever
 * texture, blend or transforms change. BatchRender objects are pooled across builds, and
 * _batchCount tells how many belong to the latest build. BuildBatchRender must run before
 * BatchCount or GetBatchRender are read.
 */
using System;
using Branonia.Framework.Rendering;
using System.Collections.Generic;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    class RenderQueue:IRenderQueue
    {
        internal List<RenderListNode> AllNodes = new List<RenderListNode>();
        private int _batchCount;
        private readonly RenderListNode _root;
        private readonly List<BatchRender> _batchRenders = new List<BatchRender>();

        public RenderQueue(float size, int depth)
        {
            _root = new RenderListNode(this, -size, size, depth);
        }

        public void Clear()
        {
            _root.Clear();
        }

        public void ReleaseRenderResources()
        {
            foreach (var batchRender in _batchRenders)
                batchRender.ReleaseRenderResources();
            _batchRenders.Clear();
        }

        public void Add(IRenderItem item)
        {
            _root.Add(item);
        }

        public void Foreach(Action<IRenderItem> action)
        {
            _root.Foreach(action);
        }

        public void BuildBatchRender()
        {
            BatchRender actualBatch = null;
            // Only the count is reset. Pooled batches are reused and each one is cleared when it
            // is taken up again.
            _batchCount = 0;
            Foreach(group =>
                {
                    for (var i = 0; i < group.BatchItems.Length; i++)
                    {
                        var item = group.BatchItems[i];
                        if (!item.Visible)
                            continue;
                        // Only consecutive items merge: textures A, A, B, A give three batches.
                        // Blend is on if either the group or the batch item asks for it.
                        if (actualBatch == null || actualBatch.Texture != item.Texture 
                           || actualBatch.AdditiveBlend != (group.AdditiveBlend || group.BatchItems[i].AdditiveBlend) 
                           || actualBatch.Tranfsorms != group.Tranfsorms)
                        {
                            // The pool grows only when this build needs more batches than any
                            // earlier build did.
                            if (_batchRenders.Count <= _batchCount)
                                _batchRenders.Add(new BatchRender());
                            actualBatch = _batchRenders[_batchCount];
                            actualBatch.Clear();
                            actualBatch.Tranfsorms = group.Tranfsorms;
                            actualBatch.AdditiveBlend = group.AdditiveBlend || group.BatchItems[i].AdditiveBlend;
                            actualBatch.Texture = item.Texture;
                            _batchCount++;
                        }

                        for (var j = 0; j < item.Vertices.Length; j++)
                            actualBatch.AddVertex(item.Vertices[j]);
                    }
                });
        }

        public int BatchCount
        {
            get { return _batchCount; }
        }

        public IBatchRender GetBatchRender(int i)
        {
            // Indices 0 to BatchCount - 1 hold this build's batches. Higher pooled entries still
            // hold an earlier build's data.
            return _batchRenders[i];
        }
    }
}
