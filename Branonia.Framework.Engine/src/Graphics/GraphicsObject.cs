using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    public class GraphicsObject
    {
        public Color Color = Color.White;
        public float HighlightLevel;
        protected IVertexBuffer VertexBuffer;
        protected IEffect Effect;
        protected RenderPrimitiveType PrimitiveType;

        /// <summary>
        /// Draws with the object's colour, then sets the effect colour back to white and resets the
        /// highlight, so shared effects are left in a known state.
        /// </summary>
        public void Render(GraphicsManager manager, IRenderDriver driver)
        {
            IEffect effect = Effect ?? manager.Solid;
            effect.HighlightLevel = HighlightLevel;
            effect.Color = Color.Value;
            driver.Effect = effect;
            driver.VertexBuffer = VertexBuffer;
            driver.Render(PrimitiveType, 0);
            effect.Color = uint.MaxValue;
            effect.HighlightLevel = 0;
        }

        /// <summary>
        /// The transform argument is not passed on; the draw is the same as without it, except the
        /// colour is not reset.
        /// </summary>
        public void Render(GraphicsManager manager, IRenderDriver driver, Matrix transform)
        {
            IEffect effect = Effect ?? manager.Solid;
            effect.HighlightLevel = HighlightLevel;
            driver.Effect = effect;
            driver.VertexBuffer = VertexBuffer;
            driver.Render(PrimitiveType, 0);
            effect.HighlightLevel = 0;
        }

        public void Release()
        {
            VertexBuffer.ReleaseRenderResources();
        }
    }
}
