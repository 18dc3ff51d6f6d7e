/*
 * Draws an editor marker for a grouping object. It draws a plain square when there is nothing to
 * enclose. Otherwise it draws a small marker at its origin and an outline of the combined bounds
 * of its contents.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;

#region Using directives

#endregion

namespace Branonia.Framework.Objects.Renderers
{
    public class DummyRenderer : ObjectRendererBase<Dummy>
    {
        protected override void Render(RenderContext context, Dummy item)
        {
            var bounds = item.GetFullBounds();
            // Placeholder case: when the object has no children, or GetFullBounds yields null, a
            // 100 by 100 white outline is drawn centred on the object's own full transform.
            if (item.Childs.Count == 0 || bounds == null)
            {
                context.Canvas.Transform = item.GetFullTransform();
                context.Parameters.Color = Color.White;
                context.Canvas.DrawPolyline(new[] { new Vector(-50, -50, 0),
                                          new Vector(-50, 50, 0),
                                          new Vector(50, 50, 0),
                                          new Vector(50, -50, 0),
                                          new Vector(-50, -50, 0) });
            }
            else
            {
                var transform = item.GetFullTransform();

                // The origin is found by transforming Vector.Empty with the full transform. No
                // canvas transform is set on this branch, so the marker and the outline use these
                // points and the bounds as given.
                var p = (Vector.Empty) * transform;


                context.Parameters.Color = Color.White;
                // A 20 by 20 sprite is drawn centred on the origin, at the depth of the bounds'
                // minimum Z.
                context.Canvas.DrawSprite(new Vector(p.X - 10, p.Y - 10, bounds.Min.Z),
                                          new Vector(p.X - 10, p.Y + 10, bounds.Min.Z),
                                          new Vector(p.X + 10, p.Y - 10, bounds.Min.Z),
                                          new Vector(p.X + 10, p.Y + 10, bounds.Min.Z));
                // The outline traces the X and Y extent of the bounds at the minimum Z and closes
                // on its starting corner.
                context.Canvas.DrawPolyline(new[] { new Vector(bounds.Min.X, bounds.Min.Y, bounds.Min.Z),
                                          new Vector(bounds.Min.X, bounds.Max.Y, bounds.Min.Z),
                                          new Vector(bounds.Max.X, bounds.Max.Y, bounds.Min.Z),
                                          new Vector(bounds.Max.X, bounds.Min.Y, bounds.Min.Z),
                                          new Vector(bounds.Min.X, bounds.Min.Y, bounds.Min.Z) });
            }
        }
    }
}
