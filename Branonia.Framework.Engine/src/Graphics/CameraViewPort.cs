/*
 * Maps viewport pixels to the range -1..1 with Y flipped: x 0 becomes -1, x ViewPortWidth becomes
 * 1, y 0 becomes 1 and y ViewPortHeight becomes -1. Z is scaled to 0, and the view matrix is the
 * identity.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics
{
    public class CameraViewPort : CameraBase
    {
        protected override Branonia.Framework.Mathematics.Matrix GetMatrix()
        {
            return Branonia.Framework.Mathematics.Matrix.CreateScaling(2.0f / ViewPortWidth, -2.0f / ViewPortHeight, 0.0f) *
                   Branonia.Framework.Mathematics.Matrix.CreateTranslate(-1, 1);
        }

        protected override Branonia.Framework.Mathematics.Matrix GetViewMatrix()
        {
            return Branonia.Framework.Mathematics.Matrix.Identity;
        }
    }
}
