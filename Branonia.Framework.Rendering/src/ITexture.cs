/*
 * Texture contract whose only member releases render resources.
 */
namespace Branonia.Framework.Rendering
{
    public interface ITexture
    {
        void ReleaseRenderResources();
    }
}
