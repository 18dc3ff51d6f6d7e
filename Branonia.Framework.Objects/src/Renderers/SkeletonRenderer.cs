/*
 * Draws a skeleton in one of three ways, checked in order. With no sprites it draws a placeholder
 * icon. With a texture it only sets colour, highlight and transform. Otherwise it draws each
 * visible sprite through a SpriteRenderer.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
    public class SkeletonRenderer : ObjectRendererBase<Skeleton>
    {

        /// <summary>
        /// One SpriteRenderer is kept per SkeletonRenderer and reused for every sprite, all drawing
        /// into the same context. A sprite without a Transform therefore draws with whatever
        /// transform the previous sprite set.
        /// </summary>
        private readonly SpriteRenderer _spriteRenderer = new SpriteRenderer();

        protected override void Render(RenderContext context, Skeleton item)
        {
            context.Parameters.AdditiveBlend = item.AdditiveBlend;

            // An empty sprite list takes this branch even when Texture is set.
            if (item.Sprites.Count == 0)
            {
                context.Parameters.Texture = GetTexture(context.Content, "skeleton");
                context.Canvas.Transform = item.GetFullTransform();
                context.Parameters.Color = Color.White;
                // The corners pair with texture coordinates (0,0), (0,1), (1,0), (1,1), so the
                // icon covers the whole 100 by 100 square.
                context.Canvas.DrawSprite(new Vector(-50, -50, 0),
                                          new Vector(-50, 50, 0),
                                          new Vector(50, -50, 0),
                                          new Vector(50, 50, 0), new Vector(0, 0, 0), new Vector(0, 1, 0), new Vector(1, 0, 0),
                                          new Vector(1, 1, 0));

            } else if (item.Texture!=null)
            {
                
                context.Parameters.HighlightLevel = item.GetHighlightLevel();
                context.Parameters.Color = item.Color;

                context.Canvas.Transform = item.GetFullTransform();
            }
            else {

                for (var i = 0; i < item.Sprites.Count; i++)
                {
                    var sprite = item.Sprites[i];
                    if (sprite.Visible)
                    {
                        _spriteRenderer.Render(context, sprite);
                    }
                }
            }
        }
    }
}
