/*
 * Float wrappers over System.Math, plus range, tolerance and random helpers that share one Random
 * instance.
 */
using System;

namespace Branonia.Framework.Mathematics
{
	public static class MathF
	{
		private static readonly Random _random = new Random();

		/// <summary>
		/// 10E+9 is 1e10, not 1e9, and the 10E-9 below is 1e-8.
		/// </summary>
		public const float MaxFloat = 10E+9f;

		public const float MinFloat = -10E+9f;

		public const float EqualEpsilon = 10E-9f;

		public const float PI = 3.14159265f;

		public const float PIx2 = PI * 2f;

		public static bool IsValid(float value)
		{
			// Both bounds are strict, and NaN fails every comparison, so NaN and both infinities
			// count as invalid.
			return MinFloat < value && value < MaxFloat;
		}

		public static float Random(float from, float to)
		{
			// NextDouble is in [0, 1), so the result runs from from up to but not including to; if
			// from exceeds to, it runs downward.
			return from + (float)_random.NextDouble() * (to - from);
		}

		public static Vector Random(Vector from, Vector to)
		{
			return new Vector(Random(from.X, to.X), Random(from.Y, to.Y), Random(from.Z, to.Z));
		}

		public static Color Random(Color from, Color to)
		{
			// Truncating to byte means the upper bound is never returned when from is below it, so
			// 0 to 255 yields 0 to 254.
			return new Color((byte)Random(from.R, to.R), (byte)Random(from.G, to.G), (byte)Random(from.B, to.B), (byte)Random(from.A, to.A));
		}

		public static float Cos(float angleInRadians)
		{
			return (float)Math.Cos(angleInRadians);
		}

		public static float Sin(float angleInRadians)
		{
			return (float)Math.Sin(angleInRadians);
		}

		public static float Tan(float angleInRadians)
		{
			return (float)Math.Tan(angleInRadians);
		}

		public static float Atan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static float Atan(float value)
		{
			return (float)Math.Atan(value);
		}

		public static float Acos(float value)
		{
			return (float)Math.Acos(value);
		}

		public static bool Equal(float a, float b, float epsilon = EqualEpsilon)
		{
			// The difference must lie strictly inside epsilon. The default of 1e-8 is finer than
			// float spacing near 1, so values of that size compare equal only when identical.
			return a - b < epsilon && a - b > -epsilon;
		}

		public static float Log10(float v)
		{
			return (float)Math.Log10(v);
		}

		public static float Pow(float x, float y)
		{
			return (float)Math.Pow(x, y);
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Round(float f)
		{
			// Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
			return (float)Math.Round(f);
		}
	}
}
