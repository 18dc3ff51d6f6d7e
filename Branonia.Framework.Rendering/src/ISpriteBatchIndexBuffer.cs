/*
 * Sprite-batch index buffer: set from a ushort array, with releasable render resources.
 */
namespace Branonia.Framework.Rendering
{
    public interface ISpriteBatchIndexBuffer
    {
        void SetIndices(ushort[] indices);

        void ReleaseRenderResources();
    }
}
