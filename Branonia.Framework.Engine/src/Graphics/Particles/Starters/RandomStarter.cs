/*
 * Fills each particle field with MathF.Random over the matching From and To template values; the
 * emitter runs this before Init, so only raw fields are set here.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics.Particles.Starters
{
	public class RandomStarter : Starter
	{
		public Particle From = new Particle {
			Acceleration = new Vector(10.0f, 10.0f, 0.0f),
			Velocity = new Vector(-10.0f, -10.0f, 0.0f),
			Size = new Vector(5.0f, 5.0f),
			LifeTime = 2.0f,
			Mass = 1.0f,
			Age = 0.0f,
			Color = Color.White
		};

		public Particle To = new Particle {
			Acceleration = new Vector(10.0f, 10.0f, 0.0f),
			Velocity = new Vector(10.0f, 10.0f, 0.0f),
			Size = new Vector(5.0f, 5.0f),
			LifeTime = 4.0f,
			Mass = 1.0f,
			Age = 2.0f,
			Color = Color.White
		};

		public override void Start(Particle particle)
		{
			// With the default templates, age spans 0 to 2 and lifetime 2 to 4, so AgePercent
			// starts between 0 and 1 and particles do not all begin their life together.
			particle.Age = MathF.Random(From.Age, To.Age);
			particle.Acceleration = MathF.Random(From.Acceleration, To.Acceleration);
			particle.Velocity = MathF.Random(From.Velocity, To.Velocity);
			particle.Size = MathF.Random(From.Size, To.Size);
			particle.LifeTime = MathF.Random(From.LifeTime, To.LifeTime);
			particle.Color = MathF.Random(From.Color, To.Color);
			particle.Mass = MathF.Random(From.Mass, To.Mass);
		}
	}
}
