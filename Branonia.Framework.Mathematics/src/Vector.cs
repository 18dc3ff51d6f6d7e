using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Branonia.Framework.Mathematics
{
	/// <summary>
	/// Three sequential floats, so vertex layouts and the serializer's byte copy can take it as it
	/// is. A vector built from x and y alone lies flat at z = 0.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct Vector
	{
		public float x;
		public float y;
		public float z;

		public static readonly Vector Empty = new Vector(0, 0, 0);

		public Vector(float x, float y)
			: this(x, y, 0)
		{
		}

		public Vector(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		[Browsable(true)]
		public float X { get { return x; } set { x = value; } }

		[Browsable(true)]
		public float Y { get { return y; } set { y = value; } }

		[Browsable(true)]
		public float Z { get { return z; } set { z = value; } }

		public float GetLength()
		{
			return (float)Math.Sqrt(x * x + y * y + z * z);
		}

		public Vector Normalize()
		{
			return this * (1.0f / GetLength());
		}

		public static Vector CrossProduct(Vector a, Vector b)
		{
			return new Vector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static bool EqualXY(Vector a, Vector b, float epsilon)
		{
			return MathF.Equal(a.x, b.x, epsilon) && MathF.Equal(a.y, b.y, epsilon);
		}

		/// <summary>
		/// The vector is a row vector with w = 1, and the result is divided by the w the matrix
		/// gives, so a projection matrix yields normalized coordinates.
		/// </summary>
		public static Vector operator *(Vector v, Matrix m)
		{
			var w = v.x * m.Xw + v.y * m.Yw + v.z * m.Zw + m.Ww;
			var k = w != 0f ? 1.0f / w : 1.0f;

			return new Vector((v.x * m.Xx + v.y * m.Yx + v.z * m.Zx + m.Wx) * k,
			                  (v.x * m.Xy + v.y * m.Yy + v.z * m.Zy + m.Wy) * k,
			                  (v.x * m.Xz + v.y * m.Yz + v.z * m.Zz + m.Wz) * k);
		}

		public static Vector operator *(Vector a, Vector b)
		{
			return new Vector(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector operator *(Vector v, float k)
		{
			return new Vector(v.x * k, v.y * k, v.z * k);
		}

		public static Vector operator +(Vector a, Vector b)
		{
			return new Vector(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector operator -(Vector a, Vector b)
		{
			return new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector operator +(Vector v, float d)
		{
			return new Vector(v.x + d, v.y + d, v.z + d);
		}

		public static Vector operator -(Vector v, float d)
		{
			return new Vector(v.x - d, v.y - d, v.z - d);
		}
	}
}
