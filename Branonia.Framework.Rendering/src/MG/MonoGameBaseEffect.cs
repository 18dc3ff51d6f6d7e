/*
 * Common base for the MonoGame effects: subclasses supply the underlying Effect and the matrix,
 * colour and highlight setters, and this class applies its passes. Render applies every pass of
 * the current technique and issues one indexed draw per pass, while Set applies only the first
 * pass and leaves drawing to the caller.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG
{
    internal abstract class MonoGameBaseEffect : IEffect
    {
        protected abstract Effect GetEffect();
        public abstract void SetWorldMatrix(Mathematics.Matrix matrix);

        public abstract void SetProjectionMatrix(Mathematics.Matrix matrix);

        public void Render(MonoGameRenderDriver driver, RenderPrimitiveType primitiveType, MonoGameVertexBuffer vertexBuffer, int count)
        {
            foreach (var pass in GetEffect().CurrentTechnique.Passes)
            {
                pass.Apply();
                // A count of 0 draws the whole buffer: TrianglesCount triangles for a list, or
                // EdgesCount lines for LineStrip, which is drawn as a line list, not a strip.
                switch (primitiveType)
                {
                    case RenderPrimitiveType.TriangleList:
                        driver.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            0, 0, vertexBuffer.VertexesCount, 0,
                            count == 0 ? vertexBuffer.TrianglesCount : count);

                        break;

                    case RenderPrimitiveType.LineStrip:
                        driver.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.LineList,
                            0, 0, vertexBuffer.VertexesCount, 0,
                            count == 0 ? vertexBuffer.EdgesCount : count);
                        break;

                }
            }
        }


        public virtual void ReleaseRenderResources()
        {
            GetEffect().Dispose();
        }

        public void Set(MonoGameRenderDriver driver)
        {
            if (driver == null)
                return;

            if (driver.GraphicsDevice == null)
                return;

            // Set does nothing, with no error, when the driver, its device or the effect's device
            // is missing.
            if (GetEffect().GraphicsDevice == null)
                return;

            GetEffect().CurrentTechnique.Passes[0].Apply();
        }

        public virtual uint Color { get; set; }

        public abstract bool MultiPass();

        public abstract float HighlightLevel { get; set; }
    }
}
