/*
 * Effect contract: a highlight level, a packed colour and release of render resources.
 */
namespace Branonia.Framework.Rendering
{
    public interface IEffect
    {
        float HighlightLevel { get; set; }

        uint Color { get; set; }

        void ReleaseRenderResources();
    }
}
