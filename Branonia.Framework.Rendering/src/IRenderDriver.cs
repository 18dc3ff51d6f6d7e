using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Rendering
{
    /// <summary>
    /// Draws the current vertex buffer with the current effect. Transforms stay with the driver
    /// and reach every effect set on it.
    /// </summary>
    public interface IRenderDriver
    {
        Matrix ProjectionTransform { get; set; }

        Matrix ModelViewTransform { get; set; }

        IEffect Effect { get; set; }

        IVertexBuffer VertexBuffer { get; set; }

        /// <summary>
        /// A count of 0 draws the whole buffer.
        /// </summary>
        void Render(RenderPrimitiveType primitiveType, int count);

        void Clear(float depth);

        void Clear(uint color, float depth);

        void Finish();

        void SetAdditiveBlend();

        void SetAlphaBlend();
    }
}
