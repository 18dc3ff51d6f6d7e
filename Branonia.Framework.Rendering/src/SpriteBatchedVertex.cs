/*
 * Vertex of a batched sprite, laid out sequentially with Pack 1 so the fields sit back to back in
 * declared order with no padding. Any vertex declaration that reads it must follow this order.
 * Only the first constructor sets TransformIndex; the others leave it at 0.
 */
using System.Runtime.InteropServices;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Rendering
{
    /// <summary>
    /// A sprite corner: a RenderVertex followed by its highlight level and the index of its entry
    /// in the sprite-batch effect's Transforms.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpriteBatchedVertex
    {
        public Vector Position;
        public uint Color;
        public float TextureX;
        public float TextureY;
        public float HighlightLevel;
        public int TransformIndex;

        public SpriteBatchedVertex(Vector position, uint color, Vector texture, bool highlight, int transformIndex)
            : this(position, color, texture.X, texture.Y, highlight)
        {
            TransformIndex = transformIndex;
        }

        public SpriteBatchedVertex(Vector position, uint color, float textureX, float textureY, bool highlight)
        {
            Position = position;
            Color = color;
            TextureX = textureX;
            TextureY = textureY;
            // The bool becomes a float: 1.0 for highlighted and 0.0 otherwise.
            HighlightLevel = highlight ? 1.0f : 0.0f;
            TransformIndex = 0;
        }

        public SpriteBatchedVertex(float x, float y, float z, uint color, float textureX, float textureY)
            : this(new Vector(x, y, z), color, textureX, textureY, false)
        {
        }

        public Vector GetPosition()
        {
            return Position;
        }
    }
}
