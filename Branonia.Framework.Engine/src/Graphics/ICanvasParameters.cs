/*
 * Settable drawing state for a canvas: additive blending, texture, color and highlight level.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics
{
    public interface ICanvasParameters
    {
        #region Properties

        bool AdditiveBlend { get; set; }
        Texture Texture { get; set; }
        Color Color { get; set; }
        float HighlightLevel { get; set; }
        #endregion
    }
}
