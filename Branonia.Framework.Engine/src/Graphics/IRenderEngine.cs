/*
 * Loads a texture by content path, with a flag marking it unreleasable.
 */
namespace Branonia.Framework.Engine.Graphics
{
    public interface IRenderEngine
    {
        Texture GetTexture(string contentPath, bool unreleasable);
    }
}
