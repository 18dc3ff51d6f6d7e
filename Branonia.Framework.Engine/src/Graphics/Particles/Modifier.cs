/*
 * Base for per-frame particle changes, run after each particle update.
 */
namespace Branonia.Framework.Engine.Graphics.Particles
{
	public abstract class Modifier
	{
		public abstract void Update(float time, Particle particle);
	}
}
