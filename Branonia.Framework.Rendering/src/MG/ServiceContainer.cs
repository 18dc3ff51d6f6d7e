using Microsoft.Xna.Framework;

namespace Branonia.Framework.Rendering.MG
{
    /// <summary>
    /// The services the game registers, the GraphicsDevice service among them, for the resource
    /// bundles to take.
    /// </summary>
    public class ServiceContainer : GameServiceContainer
    {
        public static readonly ServiceContainer Default = new ServiceContainer();
    }
}
