using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG
{
    /// <summary>
    /// Effect wrapping BasicEffect with vertex colours, optionally textured.
    /// </summary>
    internal class MonoGameEffect : MonoGameBaseEffect
    {
        private readonly BasicEffect _effect;

        public MonoGameEffect(GraphicsDevice graphicsDevice, Texture2D texture)
        {
            _effect = new BasicEffect(graphicsDevice)
            {
                Texture = texture,
                TextureEnabled = true,
                VertexColorEnabled = true
            };
        }

        public MonoGameEffect(GraphicsDevice graphicsDevice)
        {
            _effect = new BasicEffect(graphicsDevice)
            {
                VertexColorEnabled = true
            };
        }

        protected override Effect GetEffect()
        {
            return _effect;
        }

        public unsafe override void SetWorldMatrix(Mathematics.Matrix matrix)
        {
            // Reinterprets the framework matrix as an XNA Matrix; both layouts must match.
            _effect.World = *(Matrix*)&matrix;
        }

        public override unsafe void SetProjectionMatrix(Mathematics.Matrix matrix)
        {
            _effect.Projection = *(Matrix*)&matrix;
        }

        public override bool MultiPath()
        {
            return false;
        }

        /// <summary>
        /// Stored only; BasicEffect has no highlight parameter to forward it to.
        /// </summary>
        public override float HighlightLevel { get; set; }
    }
}
