using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Rendering.MG.SpriteBatch
{
    /// <summary>
    /// Sprite-batch effect over BasicEffect: the per-vertex transform and highlight are applied on
    /// the CPU when the vertices are written to the GPU, then BasicEffect applies the model and
    /// projection transforms and tints the texture by the vertex colour.
    /// </summary>
    internal class MonoGameSpriteBatchEffect : ISpriteBatchEffect
    {
        private readonly BasicEffect _effect;

        private MonoGameTexture _texture;

        public MonoGameSpriteBatchEffect(MonoGameRenderDriver driver)
        {
            _effect = new BasicEffect(driver.GraphicsDevice) { VertexColorEnabled = true };
        }

        public Color HighlightColor { private get; set; }

        public float HighlightLevel { private get; set; }

        public Mathematics.Matrix ProjectionTransform { private get; set; }

        public Mathematics.Matrix ModelTransform { private get; set; }

        public Mathematics.Matrix[] Transforms { private get; set; }

        public ITexture Texture
        {
            set { _texture = value as MonoGameTexture; }
        }

        public unsafe void ApplyParameters(IRenderDriver driver)
        {
            var model = ModelTransform;
            var projection = ProjectionTransform;
            // The framework matrix has the XNA layout, so it is reinterpreted as it is.
            _effect.World = *(Microsoft.Xna.Framework.Matrix*)&model;
            _effect.Projection = *(Microsoft.Xna.Framework.Matrix*)&projection;
            _effect.TextureEnabled = _texture != null;
            _effect.Texture = _texture != null ? _texture.Texture : null;
            _effect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Texture coordinates are scaled to the part of a padded texture the image fills.
        /// Colours are premultiplied, so the highlight colour is scaled by the vertex alpha.
        /// </summary>
        public void ApplyVertexBuffer(IRenderDriver driver, ISpriteBatchVertexBuffer vertexBuffer)
        {
            var buffer = (MonoGameSpriteBatchVertexBuffer)vertexBuffer;
            var xScale = _texture != null ? _texture.XScale : 1f;
            var yScale = _texture != null ? _texture.YScale : 1f;
            var highlight = HighlightColor;

            for (var i = 0; i < buffer.Count; i++)
            {
                var v = buffer.Vertices[i];
                var position = v.Position * Transforms[v.TransformIndex];
                var color = new Microsoft.Xna.Framework.Color(v.Color);
                var k = HighlightLevel * v.HighlightLevel;
                if (k != 0f)
                {
                    var a = color.A / 255f;
                    color.R = (byte)(color.R + (highlight.R * a - color.R) * k);
                    color.G = (byte)(color.G + (highlight.G * a - color.G) * k);
                    color.B = (byte)(color.B + (highlight.B * a - color.B) * k);
                }

                buffer.DeviceVertices[i] = new VertexPositionColorTexture(
                    new Microsoft.Xna.Framework.Vector3(position.X, position.Y, position.Z), color,
                    new Microsoft.Xna.Framework.Vector2(v.TextureX * xScale, v.TextureY * yScale));
            }

            buffer.VertexBuffer.SetData(buffer.DeviceVertices, 0, buffer.Count, SetDataOptions.Discard);
            ((MonoGameRenderDriver)driver).GraphicsDevice.SetVertexBuffer(buffer.VertexBuffer);
        }

        public void Draw(IRenderDriver driver, ISpriteBatchIndexBuffer indexBuffer, int start, int primitiveCount)
        {
            if (primitiveCount == 0)
                return;

            var device = ((MonoGameRenderDriver)driver).GraphicsDevice;
            device.Indices = ((MonoGameSpriteBatchIndexBuffer)indexBuffer).IndexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, start, primitiveCount);
        }
    }
}
