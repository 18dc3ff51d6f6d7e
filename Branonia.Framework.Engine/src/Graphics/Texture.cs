using Branonia.Framework.Resources;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    public class Texture
    {
        internal ITexture RenderTexture;

        /// <summary>
        /// The effect that draws with this texture, made by GraphicsManager.GetEffect on first use.
        /// </summary>
        internal IEffect Effect;
        
        public bool Releasable = true;

        /// <summary>
        /// The graphics manager argument is not kept; only the renderer texture is wrapped.
        /// </summary>
        public Texture(GraphicsManager graphicsManager, ITexture texture)
        {
            RenderTexture = texture;
        }
    }
}
