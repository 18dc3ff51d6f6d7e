/*
 * Describes one batch entry: its texture, its sprite vertices, and settable visibility and
 * additive-blend flags.
 */
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IBatchItem
    {
        #region Properties

        Branonia.Framework.Engine.Graphics.Texture Texture { get; }

        SpriteBatchedVertex[] Vertices { get; }

        bool Visible { get; set; }

        bool AdditiveBlend { get; set; }

        #endregion
    }
}
