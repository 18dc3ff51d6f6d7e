/*
 * Spatial structure over geometry items: items are inserted, updated, deleted or cleared, queries
 * take bounds or a frustum plus a render list, and DebugRender draws onto a canvas.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IGeometryTree
    {
        void Query(Bounds bounds, IRenderList list);
        void Query(Frustum bounds, IRenderList list);
        void Insert(IGeometryItem geometryItem);
        void Update(IGeometryItem geometryItem);
        void Delete(IGeometryItem geometryItem);
        void Clear();

        void DebugRender(ICanvasParameters parameters, ICanvas canvas);
    }
}
