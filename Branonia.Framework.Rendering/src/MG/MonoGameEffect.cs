/*
 * Wraps MonoGame's BasicEffect with vertex colours on, textured or not, behind the shared effect
 * base. Matrices are reinterpreted into BasicEffect's World and Projection, and Color becomes its
 * diffuse colour and alpha, so a tint multiplies the vertex colours.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG
{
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
            // Reinterprets the framework matrix's bytes as MonoGame's Matrix, so both types must
            // share size and element order.
            _effect.World = *(Matrix*)&matrix;
        }

        public override unsafe void SetProjectionMatrix(Mathematics.Matrix matrix)
        {
            _effect.Projection = *(Matrix*)&matrix;
        }

        public override bool MultiPass()
        {
            return false;
        }

        /// <summary>
        /// Only stored: nothing in this class passes it to BasicEffect, so setting it does not
        /// change drawing.
        /// </summary>
        public override float HighlightLevel { get; set; }

        /// <summary>
        /// Tints the vertex colours. The low byte is red and the high byte alpha, and RGB is
        /// premultiplied by alpha, as in the custom effect.
        /// </summary>
        public override uint Color
        {
            get => base.Color;
            set
            {
                base.Color = value;
                // For example 0xFF0000FF gives alpha 1 and diffuse colour (1, 0, 0), full red;
                // 0x00FFFFFF gives alpha 0 and a black diffuse colour.
                var alpha = (value >> 24) / 255f;
                _effect.DiffuseColor = new Vector3((value & 0xff) * alpha / 255f, ((value >> 8) & 0xff) * alpha / 255f, ((value >> 16) & 0xff) * alpha / 255f);
                _effect.Alpha = alpha;
            }
        }
    }
}
