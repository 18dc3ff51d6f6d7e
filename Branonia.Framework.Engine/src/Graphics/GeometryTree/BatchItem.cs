/*
 * Holds one texture, its vertex array, an additive-blend flag and a visibility flag that starts
 * true; RenderQueue.BuildBatchRender skips invisible batch items and merges consecutive ones that
 * share texture and blend.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public class BatchItem:IBatchItem
    {
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public Texture Texture { get; set; }
        public SpriteBatchedVertex[] Vertices { get; set; }
    
        private bool _visible = true;

        public bool AdditiveBlend { get; set; }
    }
}
