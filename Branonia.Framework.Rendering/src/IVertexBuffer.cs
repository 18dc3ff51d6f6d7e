/*
 * Vertex buffer contract whose only member releases render resources.
 */
namespace Branonia.Framework.Rendering
{
    public interface IVertexBuffer
    {
        void ReleaseRenderResources();
    }
}
