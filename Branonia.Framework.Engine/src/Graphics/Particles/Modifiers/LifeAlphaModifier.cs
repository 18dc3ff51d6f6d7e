namespace Branonia.Framework.Engine.Graphics.Particles.Modifiers
{
	/// <summary>
	/// Fades alpha in over the first half of life and out over the second, with the start alpha
	/// exactly at the midpoint.
	/// </summary>
	public class LifeAlphaModifier : Modifier
	{
		public override void Update(float time, Particle particle)
		{
			if (particle.AgePercent < 0.5f)
			{
				var t = particle.AgePercent * 2.0f;
				if (t < 0f)
				{
					t = 0f;
				}
				if (t > 1f)
				{
					t = 1f;
				}
				particle.Color.A = (byte)(particle.StartColor.A * t);
			}
			else if (particle.AgePercent > 0.5f)
			{
				var t = (1.0f - particle.AgePercent) * 2f;
				if (t < 0.0f)
				{
					t = 0.0f;
				}

				if (t > 1.0f)
				{
					t = 1.0f;
				}

				particle.Color.A = (byte)(particle.StartColor.A * t);
			}
			else
			{
				particle.Color.A = particle.StartColor.A;
			}

			// Premultiplies colour by alpha; the shift by 8 divides by 256, so 255 * 255 >> 8 =
			// 254, not 255.
			particle.Color.R = (byte)((particle.StartColor.R * particle.Color.A) >> 8);
			particle.Color.G = (byte)((particle.StartColor.G * particle.Color.A) >> 8);
			particle.Color.B = (byte)((particle.StartColor.B * particle.Color.A) >> 8);
		}
	}
}
