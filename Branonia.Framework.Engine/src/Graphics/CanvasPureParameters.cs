/*
 * Plain holder of the drawing settings a canvas reads: blend mode, texture, colour, highlight
 * level and render queue. Empty is one shared instance, so a property set on it is seen by every
 * caller that uses it.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics
{
    public class CanvasPureParameters : ICanvasParameters
    {
        public bool AdditiveBlend { get; set; }

        public Texture Texture { get; set; }
        public Color Color { get; set; }
        public static CanvasPureParameters Empty = new CanvasPureParameters();
        public float HighlightLevel { get; set; }
        public int RenderQueue { get; set; }
    }
}
