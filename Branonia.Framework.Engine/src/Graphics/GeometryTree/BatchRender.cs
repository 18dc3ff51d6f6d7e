/*
 * Collects sprite vertices for one texture and blend mode in a growable array, then uploads them
 * and draws them as quads. Render first sizes the GPU buffers through AllocateBuffers, then copies
 * the vertices, sets the effect parameters and draws. The index buffer and its size are static, so
 * all batches share one pattern of two triangles per four vertices, while each batch owns its own
 * vertex buffer. Clear only resets Count and keeps the array and the buffers for reuse.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    internal class BatchRender : IBatchRender
    {
        public const int StartCapacity = 256;

        public SpriteBatchedVertex[] Vertices = new SpriteBatchedVertex[StartCapacity];
        public bool AdditiveBlend;
        public Texture Texture;
        public Matrix[] Tranfsorms;
        public int Count;

        private ISpriteBatchVertexBuffer _vertexBuffer;
        private static ISpriteBatchIndexBuffer _indexBuffer;

        public int VertexBufferSize = StartCapacity;
        /// <summary>
        /// Each four-vertex quad needs six indices, so 256 vertices need 384 indices.
        /// </summary>
        public static int IndexBufferSize = StartCapacity * 6 / 4;
        public static Matrix[] EmptyTransforms = new [] {Matrix.Identity};

        public void Clear()
        {
            Count = 0;
        }

        public void ReleaseRenderResources()
        {
            Clear();
            if (_vertexBuffer != null)
            {
                _vertexBuffer.ReleaseRenderResources();
                _vertexBuffer = null;
            }
            if (_indexBuffer != null)
            {
                _indexBuffer.ReleaseRenderResources();
                _indexBuffer = null;
            }
        }

        /// <summary>
        /// The array doubles as soon as it fills, so the next write always has a free slot. The
        /// 256th vertex makes Count 256, and the array grows to 512.
        /// </summary>
        public void AddVertex(SpriteBatchedVertex v)
        {
            Vertices[Count] = v;
            Count++;
            while (Count >= Vertices.Length)
            {
                System.Array.Resize(ref Vertices, Vertices.Length * 2);
            }
        }

        public void AllocateBuffers(IRenderDriver driver, int vertexesCount)
        {
            // Buffers are rebuilt only when one is missing or the vertex count reaches the current
            // size. The size doubles until it covers the count, so 600 vertices raise 256 to 1024.
            if (vertexesCount >= VertexBufferSize || _vertexBuffer == null || _indexBuffer == null)
            {
                while (vertexesCount > VertexBufferSize)
                {
                    VertexBufferSize *= 2;
                }
            }
            else
            {
                return;
            }
            // Integer division drops a partial quad: 10 vertices give 2 quads and 12 indices.
            int quadCount = vertexesCount / 4;
            if (_vertexBuffer != null)
            {
                _vertexBuffer.ReleaseRenderResources();
            }
            _vertexBuffer = RenderingFacade.Instance.Factory.CreateSpriteBatchVertexBuffer(driver, VertexBufferSize);
            int indexesCount = quadCount * 6;
            // The shared index buffer is replaced only when it is missing or too small; otherwise
            // the method returns having made only a new vertex buffer.
            if (indexesCount >= IndexBufferSize || _indexBuffer == null)
            {
                while (indexesCount > IndexBufferSize)
                {
                    IndexBufferSize *= 2;
                }
            }
            else
            {
                return;
            }
            if (_indexBuffer != null)
            {
                _indexBuffer.ReleaseRenderResources();
            }
            _indexBuffer = RenderingFacade.Instance.Factory.CreateSpriteBatchIndexBuffer(driver);
            ushort[] indexes = new ushort[IndexBufferSize];

            // Quad i uses vertices 4i..4i+3 as the triangles (0,1,2) and (0,2,3). The whole
            // IndexBufferSize is filled, so smaller batches can reuse the buffer as it is.
            for (int i = 0; i < IndexBufferSize / 6; i++)
            {
                int indexOffset = i * 6;
                int vertexOffset = i * 4;
                indexes[0 + indexOffset] = (ushort)(vertexOffset + 0);
                indexes[1 + indexOffset] = (ushort)(vertexOffset + 1);
                indexes[2 + indexOffset] = (ushort)(vertexOffset + 2);
                indexes[3 + indexOffset] = (ushort)(vertexOffset + 0);
                indexes[4 + indexOffset] = (ushort)(vertexOffset + 2);
                indexes[5 + indexOffset] = (ushort)(vertexOffset + 3);
            }
            _indexBuffer.SetIndices(indexes);
        }

        public void Render(IRenderDriver driver, ISpriteBatchEffect effect, CameraBase camera, float highlightLevel, Matrix[] transforms)
        {
            AllocateBuffers(driver, Count);
            if (AdditiveBlend)
            {
                driver.SetAdditiveBlend();
            }
            else
            {
                driver.SetAlphaBlend();
            }
            // Only the first Count vertices are uploaded.
            _vertexBuffer.UpdateVertexes(0, Vertices, Count);
            effect.HighlightColor = new Color(4284272639);
            effect.HighlightLevel = highlightLevel;
            effect.ProjectionTransform = camera.Transform;
            // The model transform is the first of this batch's own transforms, or the identity if
            // it has none. The transforms argument, or the identity when it is null, fills the
            // effect's transform list.
            effect.ModelTransform = Tranfsorms == null ? EmptyTransforms[0] : Tranfsorms[0];
            effect.Transforms = transforms ?? EmptyTransforms;
            effect.Texture = Texture != null ? Texture.RenderTexture : null;
            effect.ApplyParameters(driver);
            effect.ApplyVertexBuffer(driver, _vertexBuffer);

            // The primitive count is Count/2, which is two triangles per quad: 8 vertices make 4
            // triangles.
            effect.Draw(driver, _indexBuffer, 0, Count / 2);
            
        }
    }
}
