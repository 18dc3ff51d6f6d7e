using Branonia.Framework.Resources;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics
{
    public class Texture
    {
        internal ITexture RenderTexture;
        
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
