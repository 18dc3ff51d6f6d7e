/*
 * Sets up drawing state for a particle emitter: transform, blending, highlight, colour, and a
 * texture from its image or a built-in fallback when no named image is set. It then asks the item
 * for its emitter; no geometry is drawn here.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Scenes;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
    public class ParticlesRenderer : ObjectRendererBase<ParticlesEmitter>
    {
        protected override void Render(RenderContext context, ParticlesEmitter item)
        {
            // Without a Transform, the canvas keeps whatever transform it already had.
            if (item.Transform != null)
                context.Canvas.Transform = item.GetFullTransform();

            context.Parameters.AdditiveBlend = item.AdditiveBlend;
            context.Parameters.HighlightLevel = item.GetHighlightLevel();
            context.Parameters.Color = item.GetFullColor();

            if (item.Image != null && !string.IsNullOrEmpty(item.Image.Name))
            {
                // The second LoadTexture argument is true for every scene that is not a GameScene.
                context.Parameters.Texture = context.Content.LoadTexture(item.Image.ResourceFile, !(item.Scene is GameScene));
            }
            else
            {
                context.Parameters.Texture = GetTexture(context.Content, "branonia");
            }

            item.GetEmitter();
        }
    }
}
