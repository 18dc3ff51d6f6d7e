/*
 * Turns a text item's font string into textured triangles. When every glyph shares one image, all
 * glyphs are packed into one vertex and index buffer, stored on the item and drawn in a single
 * call. Otherwise each glyph is drawn on its own with its image's texture. A missing or invalid
 * font string draws a placeholder square, and a string with no glyphs draws nothing.
 */
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
	public class TextRenderer : ObjectRendererBase<TextItem>
    {
        protected override void Render(RenderContext context, TextItem item)
        {
            context.Parameters.AdditiveBlend = item.AdditiveBlend;
            
            FontString fs = item.GetFontString();

            context.Canvas.Transform = item.GetFullTransform();
            context.Parameters.Color = item.Color;

            // Placeholder: two triangles forming a 100 by 100 square around the origin, in the
            // item's colour.
            if (fs == null || !fs.Bounds.IsValid())
            {
                context.Canvas.DrawTriangles(new[] {
                    new Vector(-50, -50),
                    new Vector(-50, 50),
                    new Vector(50, 50),
                    new Vector(-50, -50),
                    new Vector(50, 50),
                    new Vector(50, -50)
                    });
                return;
            }
            if (fs.Chars.Count == 0)
                return;

            // The buffers hold four vertices and six indices per glyph, so no glyph may bring more
            // than that. The total vertex count must also stay within ushort range for the
            // indices.
            var vertexBuffer = new RenderVertex[fs.Chars.Count * 4];
            var indexBuffer = new ushort[fs.Chars.Count * 6];
            var vertexCount = 0;
            var indexCount = 0;
            var image = fs.Chars[0].Image;

            foreach (var resourceChar in fs.Chars)
            {
                for (int i = 0; i < resourceChar.Indexes.Length; i++)
                {
                    // Glyph-local indices are shifted by the number of vertices already written.
                    // For a second four-vertex glyph, local index 2 becomes 6.
                    indexBuffer[indexCount] = (ushort)(vertexCount + resourceChar.Indexes[i]);
                    indexCount += 1;
                }
                for (int i = 0; i < resourceChar.PositionVertices.Length; i++)
                {
                    vertexBuffer[vertexCount].Position = resourceChar.PositionVertices[i];

                    // Each vertex colour is the glyph colour times the item colour, premultiplied
                    // before being packed.
                    vertexBuffer[vertexCount].Color = (resourceChar.Color * item.Color).Premul().Value;
                   
                    vertexBuffer[vertexCount].TextureX = resourceChar.TextureVertices[i].X;
                    vertexBuffer[vertexCount].TextureY = resourceChar.TextureVertices[i].Y;
                    vertexCount++;
                }

                // The first glyph's image is the batching key. The first glyph with a different
                // image clears it and stops filling the buffers, which sends drawing to the
                // per-glyph path below.
                if (image != resourceChar.Image)
                {
                    image = null;
                    break;
                }
            }

            if (image != null)
            {
                // Only the batched path stores the buffers on the item.
                item.Vertices = vertexBuffer;
                item.Indices = indexBuffer;
                context.Canvas.DrawTriangles(vertexBuffer,
                                                indexBuffer,
                                                context.Content.LoadTexture(fs.Chars[0].Image.ResourceFile,
                                                    !(item.Scene is GameScene)));
            }
            else
            {
                // The per-glyph path draws each glyph's own position, texture and index arrays
                // with that glyph's texture.
                foreach (var resourceChar in fs.Chars)
                {
                    context.Parameters.Texture = context.Content.LoadTexture(resourceChar.Image.ResourceFile,
                                                                           !(item.Scene is GameScene));
                    context.Canvas.DrawTriangles(resourceChar.PositionVertices,
                                                 resourceChar.TextureVertices,
                                                 resourceChar.Indexes);
                }
            }
        }

        /// <summary>
        /// Writes one vertex with the given position and texture coordinates and an all-bits-set
        /// colour value.
        /// </summary>
        private void SetVertex(RenderVertex[] vertexBuffer, int index, Vector position, Vector texture)
        {
            vertexBuffer[index].Position = position;
            vertexBuffer[index].Color = uint.MaxValue;
            vertexBuffer[index].TextureX = texture.X;
            vertexBuffer[index].TextureY = texture.Y;
        }
    }
}
