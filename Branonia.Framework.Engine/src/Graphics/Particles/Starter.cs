/*
 * Abstract hooks that set up a starting particle; Area is an empty Starter subtype.
 */
namespace Branonia.Framework.Engine.Graphics.Particles
{
    public abstract class Starter
    {
        public abstract void Start(Particle particle);
    }

    public abstract class Area : Starter
    {
    }
}
