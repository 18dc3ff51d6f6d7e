/*
 * Draws a timer as a fixed 100 by 100 white square textured with the built-in time icon and
 * centred on the timer's full transform. Its texture coordinates (0,0), (0,1), (1,0), (1,1) follow
 * the corner order of the other sprite drawings.
 */
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
    public class TimerRenderer : ObjectRendererBase<Timer>
    {
        protected override void Render(RenderContext context, Timer item)
        {
            context.Canvas.Transform = item.GetFullTransform();
            context.Parameters.Texture = GetTexture(context.Content, "time");
            context.Parameters.Color = Color.White;
            context.Canvas.DrawSprite(new Vector(-50, -50, 0),
                                      new Vector(-50, 50, 0),
                                      new Vector(50, -50, 0),
                                      new Vector(50, 50, 0), new Vector(0, 0, 0), new Vector(0, 1, 0), new Vector(1, 0, 0),
                                      new Vector(1, 1, 0));
        }
    }
}
