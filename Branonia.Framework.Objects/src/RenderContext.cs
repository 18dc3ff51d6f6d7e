/*
 * Bundles a canvas, its parameters, a content bundle and a renderers manager as public fields.
 */
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;

namespace Branonia.Framework.Objects
{
    public class RenderContext
    {
        public ICanvas Canvas;
        public ICanvasParameters Parameters;
        public ContentBundle Content;
        public RenderersManager RenderersManager;
    }
}
