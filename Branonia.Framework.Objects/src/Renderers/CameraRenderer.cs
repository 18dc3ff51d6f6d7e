/*
 * Draws a camera as a pink rectangle outline whose size follows its field of view, aspect ratio
 * and scale, placed by its transform with the scale taken out.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
    public class CameraRenderer : ObjectRendererBase<Camera>
    {
        protected override void Render(RenderContext context, Camera item)
        {
            context.Parameters.Color = Color.Pink;
            if (item.Transform != null)
                context.Canvas.Transform = item.Transform.ToMatrixXYNonScale();
            if (item.Transform != null)
            {
                // Scale stands for viewing distance here rather than a stretch, which is why the
                // transform above drops it. Depth is the negated mean of the X and Y scale. With
                // scale (2, 2), Fov of half pi, Width 16 and Height 9, depth is -2, the
                // half-height is -2 and the half-width is about -3.56. The polyline closes by
                // repeating its first corner.
                var depth = -(item.Transform.Scale.X + item.Transform.Scale.Y) * 0.5f;
                var hh = depth * MathF.Tan(item.Fov / 2);
                var ww = depth * MathF.Tan(item.Fov / 2) * item.Width / item.Height;
                context.Canvas.DrawPolyline(new[] {
                  new Vector(-ww, -hh, 0),
                  new Vector(ww, -hh, 0),
                  new Vector(ww, hh, 0),
                  new Vector(-ww, hh, 0),
                  new Vector(-ww, -hh, 0)
                  });
            }
        }
    }
}
