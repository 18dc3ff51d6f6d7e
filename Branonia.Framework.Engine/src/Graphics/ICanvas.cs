/*
 * Drawing surface for edges, polylines, sprites and triangles, with an optional transform matrix
 * switched on by UseTransform, a UseFirstZ flag and a settable render queue number.
 */
using System;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    public interface ICanvas
    {
        Matrix Transform { get; set; }
        bool UseTransform { get; set; }
        bool UseFirstZ { get; set; }

        void Clear();
        void DrawEdges(Vector[] points);
        void DrawPolyline(Vector[] points, bool loop = false);
        void DrawSprite(Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom);
        void DrawSprite(Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom, Vector textureLeftTop, Vector textureRightTop, Vector textureLeftBottom, Vector textureRightBottom);
        /// <summary>
        /// Indices are 16-bit, so one indexed call can address at most 65,536 distinct points.
        /// </summary>
        void DrawTriangles(Vector[] points, Vector[] textureCoords, UInt16[] indexes);
        void DrawTriangles(Vector[] points);

        void DrawTriangles(RenderVertex[] vertices, UInt16[] indices, Texture texture);

        int RenderQueue { get; set; }
    }
}
