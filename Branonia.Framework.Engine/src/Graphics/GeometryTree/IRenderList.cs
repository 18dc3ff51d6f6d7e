using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    /// <summary>
    /// Collects queried items and sorts them into queues.
    /// </summary>
    public interface IRenderList
    {
        void Clear();
        void Add(IRenderItem item);
        /// <summary>
        /// i is the queue number taken from RenderQueue.
        /// </summary>
        IRenderQueue GetRenderQueue(int i);

        void ReleaseRenderResources();
    }
}
