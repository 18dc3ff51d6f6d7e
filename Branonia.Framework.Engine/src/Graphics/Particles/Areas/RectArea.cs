/*
 * Starts each particle at a position from MathF.Random between the Min and Max corners.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics.Particles.Areas
{
    public class RectArea : Area
    {
        public Vector Min, Max;

        public override void Start(Particle particle)
        {
            particle.Position = MathF.Random(Min, Max);
        }
    }
}
