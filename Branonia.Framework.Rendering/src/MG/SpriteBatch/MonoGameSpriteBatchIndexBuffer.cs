/*
 * Keeps one 16-bit GPU index buffer for the sprite batch; each SetIndices call replaces it, and
 * the effect's Draw binds IndexBuffer to the device.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG.SpriteBatch
{
    /// <summary>
    /// Quad indexes on the GPU; the buffer is rebuilt at the size of each array set.
    /// </summary>
    internal class MonoGameSpriteBatchIndexBuffer : ISpriteBatchIndexBuffer
    {
        private readonly MonoGameRenderDriver _driver;

        public IndexBuffer IndexBuffer { get; private set; }

        public MonoGameSpriteBatchIndexBuffer(MonoGameRenderDriver driver)
        {
            _driver = driver;
        }

        public void SetIndices(ushort[] indices)
        {
            // The previous buffer is disposed first, so only one GPU buffer stays alive.
            ReleaseRenderResources();
            // Sixteen-bit elements match the ushort array.
            IndexBuffer = new IndexBuffer(_driver.GraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(indices);
        }

        public void ReleaseRenderResources()
        {
            if (IndexBuffer != null)
                IndexBuffer.Dispose();
            // Set to null so a repeated release skips Dispose.
            IndexBuffer = null;
        }
    }
}
