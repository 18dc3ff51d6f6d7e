/*
 * Draws one textured quad for a sprite item from its four corner points. It uses the item's image
 * and image coordinates, or a built-in fallback texture stretched over the whole quad when no
 * named image is set.
 */
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Scenes;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
    public class SpriteRenderer : ObjectRendererBase<SpriteItem>
    {
        protected override void Render(RenderContext context, SpriteItem item)
        {
            // Without a Transform, the canvas keeps whatever transform it already had.
            if (item.Transform != null)
                context.Canvas.Transform = item.GetFullTransform();

            context.Parameters.AdditiveBlend = item.AdditiveBlend;
            context.Parameters.HighlightLevel = item.GetHighlightLevel();
            context.Parameters.Color = item.GetFullColor();

            if (item.Image != null && !string.IsNullOrEmpty(item.Image.Name))
            {
                // Here the second LoadTexture argument is true only when the sprite's scene is a
                // SplashScene, unlike the text and particle renderers.
                context.Parameters.Texture = context.Content.LoadTexture(item.Image.ResourceFile, item.Scene is SplashScene);
                context.Canvas.DrawSprite(item.LeftTop,
                                          item.RightTop,
                                          item.LeftBottom,
                                          item.RightBottom, item.ImageLeftTop, item.ImageRightTop, item.ImageLeftBottom, item.ImageRightBottom);
            }
            else
            {
                context.Parameters.Texture = GetTexture(context.Content, "branonia");
                // The fallback maps texture coordinates (0,0), (0,1), (1,0), (1,1) onto LeftTop,
                // RightTop, LeftBottom and RightBottom in that order.
                context.Canvas.DrawSprite(item.LeftTop,
                                          item.RightTop,
                                          item.LeftBottom,
                                          item.RightBottom, new Vector(0, 0, 0), new Vector(0, 1, 0), new Vector(1, 0, 0), new Vector(1, 1, 0));
            }
        }
    }
}
