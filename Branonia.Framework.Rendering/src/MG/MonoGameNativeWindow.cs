using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG
{
    /// <summary>
    /// MonoGame implmentation of INativeWindow
    /// </summary>
    public class MonoGameNativeWindow : INativeWindow
    {
        /// <summary>
        /// Creates new instance of <see cref="MonoGameNativeWindow"/>
        /// </summary>
        /// <param name="graphicsDevice"><see cref="GraphicsDevice"/> instance</param>
        public MonoGameNativeWindow(GraphicsDevice graphicsDevice)
        {
            // The device is taken once here; the driver copies it when it is constructed.
            GraphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// <see cref="GraphicsDevice"/> instance
        /// </summary>
        public GraphicsDevice GraphicsDevice { get; private set; }
    }
}
