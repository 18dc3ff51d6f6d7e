using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Rendering
{
    /// <summary>
    /// Draws sprite quads: each vertex is moved by its entry of Transforms, then by ModelTransform
    /// and ProjectionTransform, and its colour is mixed toward HighlightColor by HighlightLevel
    /// times the vertex's own level.
    /// </summary>
    public interface ISpriteBatchEffect
    {
        Color HighlightColor { set; }

        float HighlightLevel { set; }

        Matrix ProjectionTransform { set; }

        Matrix ModelTransform { set; }

        Matrix[] Transforms { set; }

        /// <summary>
        /// Null draws vertex colours alone.
        /// </summary>
        ITexture Texture { set; }

        void ApplyParameters(IRenderDriver driver);

        void ApplyVertexBuffer(IRenderDriver driver, ISpriteBatchVertexBuffer vertexBuffer);

        void Draw(IRenderDriver driver, ISpriteBatchIndexBuffer indexBuffer, int start, int primitiveCount);
    }
}
