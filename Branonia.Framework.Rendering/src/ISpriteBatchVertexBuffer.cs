namespace Branonia.Framework.Rendering
{
    public interface ISpriteBatchVertexBuffer
    {
        /// <summary>
        /// Takes count vertices from the start of the array and places them from offset on.
        /// </summary>
        void UpdateVertexes(int offset, SpriteBatchedVertex[] vertices, int count);

        void ReleaseRenderResources();
    }
}
