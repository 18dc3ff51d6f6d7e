using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics
{
    /// <summary>
    /// Represents a combination of position and texture coordinates
    /// </summary>
    public class TexturedVertex
    {
        #region members

        /// <summary>
        /// Position of this structure
        /// </summary>
        public Vector Position;

        /// <summary>
        /// X texture coordinate
        /// </summary>
        public float TextureX;

        /// <summary>
        /// Y texture coordinate
        /// </summary>
        public float TextureY;

        #endregion members

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="position"></param>
        /// <param name="texturePosition"></param>
        public TexturedVertex(Vector position, Vector texturePosition)
        {
            // Position is stored as given; the texture vector is split into its X and Y
            // components, so later changes to texturePosition do not affect this vertex.
            Position = position;
            TextureX = texturePosition.X;
            TextureY = texturePosition.Y;
        }

        #endregion constructors
    }
}
