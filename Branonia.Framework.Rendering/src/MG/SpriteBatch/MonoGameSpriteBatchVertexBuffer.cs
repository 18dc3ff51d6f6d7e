using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG.SpriteBatch
{
    /// <summary>
    /// Keeps the sprite vertices on the CPU until the effect, which knows the transforms and the
    /// highlight, writes them to the GPU buffer.
    /// </summary>
    internal class MonoGameSpriteBatchVertexBuffer : ISpriteBatchVertexBuffer
    {
        public readonly SpriteBatchedVertex[] Vertices;

        public readonly VertexPositionColorTexture[] DeviceVertices;

        public readonly DynamicVertexBuffer VertexBuffer;

        public int Count { get; private set; }

        public MonoGameSpriteBatchVertexBuffer(MonoGameRenderDriver driver, int count)
        {
            Vertices = new SpriteBatchedVertex[count];
            DeviceVertices = new VertexPositionColorTexture[count];
            VertexBuffer = new DynamicVertexBuffer(driver.GraphicsDevice, VertexPositionColorTexture.VertexDeclaration, count, BufferUsage.WriteOnly);
        }

        public void UpdateVertexes(int offset, SpriteBatchedVertex[] vertices, int count)
        {
            System.Array.Copy(vertices, 0, Vertices, offset, count);
            Count = offset + count;
        }

        public void ReleaseRenderResources()
        {
            VertexBuffer.Dispose();
        }
    }
}
