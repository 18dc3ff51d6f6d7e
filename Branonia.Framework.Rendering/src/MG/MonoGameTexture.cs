/*
 * Holds a MonoGame texture with horizontal and vertical scale factors, which are 1 unless given,
 * and disposes the texture when its render resources are released.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG
{
    public class MonoGameTexture : ITexture
    {
        public Texture2D Texture;
        public float XScale = 1f;
        public float YScale = 1f;

        public MonoGameTexture(Texture2D texture, float xScale, float yScale)
        {
            Texture = texture;
            XScale = xScale;
            YScale = yScale;
        }
        public MonoGameTexture(Texture2D texture)
        {
            Texture = texture;
        }

        public void ReleaseRenderResources()
        {
            Texture.Dispose();
        }
    }
}
