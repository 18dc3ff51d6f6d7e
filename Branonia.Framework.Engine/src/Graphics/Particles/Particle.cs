/*
 * Holds one particle's motion, size, colour and life state; a starter fills the raw fields, Init
 * derives cached values, and Update ages and moves the particle.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics.Particles
{
	public class Particle
	{
		public Vector Position;
		public Vector Size;
		public Vector SizeDiv2;

		public Color StartColor;
		public Color Color;

		public float InverseLifeTime;
		public float LifeTime;
		public float Age;
		public float AgePercent;

		public Vector Velocity;
		public Vector Acceleration;

		public float Mass;

		public bool Die;

		public void Init()
		{
			// With a lifetime of zero or less, AgePercent stays 0, so the particle never dies.
			if (LifeTime > 0f)
			{
				InverseLifeTime = 1.0f / LifeTime;
			}
			else
			{
				InverseLifeTime = 0.0f;
			}

			SizeDiv2 = Size * 0.5f;
			AgePercent = Age * InverseLifeTime;
			Die = AgePercent > 1.0f;
			// The colour after tinting becomes the base that fade modifiers scale from.
			StartColor = Color;
		}

		public void Update(float timeDelta)
		{
			Age = Age + timeDelta;
			AgePercent = Age * InverseLifeTime;
			Die = AgePercent > 1.0f;
			if (Die)
			{
				AgePercent = 1.0f;
				Age = LifeTime;
			}

			// Velocity is updated before position, so this step's acceleration already moves the
			// particle.
			Velocity += Acceleration * timeDelta;
			Position += Velocity * timeDelta;
		}
	}
}
