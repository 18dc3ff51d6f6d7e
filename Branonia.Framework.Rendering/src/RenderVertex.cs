using System.Runtime.InteropServices;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Rendering
{
    /// <summary>
    /// Laid out as the vertex declaration uploads it: position, packed colour, texture
    /// coordinates, 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RenderVertex
    {
        public Vector Position;
        public uint Color;
        public float TextureX;
        public float TextureY;

        public RenderVertex(Vector position, uint color, float textureX, float textureY)
        {
            Position = position;
            Color = color;
            TextureX = textureX;
            TextureY = textureY;
        }
    }
}
