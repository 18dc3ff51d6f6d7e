/*
 * Wraps a MonoGame vertex and index buffer pair for one mesh. Device buffers come from two static
 * pools keyed by element count, so a released mesh's buffers are reused by the next mesh of the
 * same sizes instead of being built again, and pool totals are copied to the rendering statistics
 * on each take. Set binds the pair to the device before drawing, and the update methods rewrite
 * contents in place.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Rendering.MG
{
    internal class MonoGameVertexBuffer : IVertexBuffer
    {
        private readonly VertexBuffer _vertexBuffer;
        private readonly IndexBuffer _indexBuffer;

        public int VertexesCount { get; private set;}
        public int TrianglesCount { get; private set; }

        public int EdgesCount { get; private set; }
        public int IndexesCount { get; private set; }

        /// <summary>
        /// Shared by every instance; keys are vertex counts here and index counts in
        /// IndexBufferPool.
        /// </summary>
        public static PoolDictionary<int, VertexBuffer> VertexBufferPool = new PoolDictionary<int, VertexBuffer>();
        public static PoolDictionary<int, IndexBuffer> IndexBufferPool = new PoolDictionary<int, IndexBuffer>();

        public static IndexBuffer CreateIndexBuffer(GraphicsDevice graphicsDevice, int count)
        {
            var buffer = IndexBufferPool.GetPool(count)
                .GetObject(() =>
                    new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, count, BufferUsage.None));
            // The counts are read after the take, so they already include it.
            Branonia.Framework.Utilities.Statistics.Instance.Rendering.IndexBuffersPoolSize = IndexBufferPool.Count;
            Branonia.Framework.Utilities.Statistics.Instance.Rendering.IndexBuffersConstructed = IndexBufferPool.ConstructedCount;
            return buffer;
        }

        /// <summary>
        /// Each vertex is 24 bytes: position at 0 (three floats), packed colour at 12 and texture
        /// coordinates at 16 (two floats); RenderVertex must have this layout for SetData to copy
        /// it.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new[]
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
        });
        public static VertexBuffer CreateVertexBuffer(GraphicsDevice graphicsDevice, int count)
        {
            var buffer = VertexBufferPool.GetPool(count).GetObject(()=>
                    new VertexBuffer(graphicsDevice, VertexDeclaration, count, BufferUsage.None));
            Branonia.Framework.Utilities.Statistics.Instance.Rendering.VertexBuffersPoolSize = VertexBufferPool.Count;
            Branonia.Framework.Utilities.Statistics.Instance.Rendering.VertexBuffersConstructed = VertexBufferPool.ConstructedCount;
            return buffer;
        }
        public static void DisposeIndexBuffer(IndexBuffer buffer, int count)
        {
            IndexBufferPool.GetPool(count).ReturnValue(buffer);
        }
        public static void DisposeVertexBuffer(VertexBuffer buffer, int count)
        {
            VertexBufferPool.GetPool(count).ReturnValue(buffer);
        }
        public MonoGameVertexBuffer(GraphicsDevice graphicsDevice, RenderVertex[] vertices, ushort[] indexes, bool preMul)
        {
            // A pooled buffer may still hold an earlier mesh's data; SetData overwrites all of it,
            // since the array length equals the pool key.
            _indexBuffer = CreateIndexBuffer(graphicsDevice, indexes.Length);
            _indexBuffer.SetData(indexes);
            _vertexBuffer = CreateVertexBuffer(graphicsDevice, vertices.Length);
            _vertexBuffer.SetData(vertices);
            VertexesCount = vertices.Length;
            IndexesCount = indexes.Length;
            // For example 12 indexes give TrianglesCount 4 and EdgesCount 6, the line count used
            // when the mesh is drawn as a line list.
            TrianglesCount = indexes.Length / 3;
            EdgesCount = indexes.Length / 2;
        }

        public MonoGameVertexBuffer(GraphicsDevice graphicsDevice)
        {
            // A quad from -1 to 1 in X and Y with texture coordinates 0 to 1, drawn as the two
            // triangles 0-1-2 and 0-2-3; these buffers are built directly rather than taken from
            // the pools, and EdgesCount stays 0.
            var vertices = new RenderVertex[]
            {
                new RenderVertex(new Vector(-1, -1, 0), 0xffffffff, 0, 0),
                new RenderVertex(new Vector( 1, -1, 0), 0xffffffff, 1, 0),
                new RenderVertex(new Vector( 1,  1, 0), 0xffffffff, 1, 1),
                new RenderVertex(new Vector(-1,  1, 0), 0xffffffff, 0, 1)
            };
            var indexes = new ushort[]
            {
                0, 1, 2, 0, 2, 3,
            };

            _indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indexes.Length, BufferUsage.None);
            _indexBuffer.SetData(indexes);
            _vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionColorTexture), vertices.Length, BufferUsage.None);
            _vertexBuffer.SetData(vertices);
            VertexesCount = vertices.Length;
            IndexesCount = indexes.Length;
            TrianglesCount = indexes.Length / 3;
        }

        public void ReleaseRenderResources()
        {
            // Returns the buffers to the pools under the counts they were taken with; they are not
            // disposed and may be handed to another instance, so this instance must not be used
            // afterwards.
            DisposeIndexBuffer(_indexBuffer, IndexesCount);
            DisposeVertexBuffer(_vertexBuffer, VertexesCount);
        }

        public void SetData()
        {
        }

        public void Set(MonoGameRenderDriver driver)
        {
            driver.GraphicsDevice.Indices = _indexBuffer;
            driver.GraphicsDevice.SetVertexBuffer(_vertexBuffer);
        }

        public void UpdateIndexes(ushort[] indexes)
        {
            // The device buffers have fixed sizes, so updates must supply exactly as many elements
            // as at construction.
            if (indexes.Length != IndexesCount)
                throw new ArgumentException("Length of argument is invalid", nameof(indexes));
            _indexBuffer.SetData(indexes);
        }

        public void UpdateVertexes(RenderVertex[] vertices)
        {
            if (vertices.Length != VertexesCount)
                throw new ArgumentException("Length of argument is invalid", nameof(vertices));
            _vertexBuffer.SetData(vertices);
        }
    }
}
