/*
 * Holds a 4x4 single-precision matrix as sixteen packed fields in row order, with determinant,
 * inverse, transpose, product, equality and factory operations. Points are treated as row vectors:
 * TransformOrtho multiplies a vector on the left and adds the W row as translation, and the
 * translate factories fill that same row. GetDeterminant and Inverse both expand along the X row
 * with cofactors from Determinant3X3. Inverse does not test the determinant itself, so callers use
 * IsInversible before inverting. Tolerance comparisons go through MathF.Equal, with EqualEpsilon
 * as the default.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace Branonia.Framework.Mathematics
{
	/// <summary>
	/// A 4x4 row major matrix with the common mathematic operations.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Matrix
    {
        #region helpers

        /// <summary>
        /// Default tolerance used by the parameterless IsInversible and by Equal when no epsilon is
        /// given.
        /// </summary>
        private const Single EqualEpsilon = 0.00000001f;
		
		#endregion
		
		#region fields

		/// <summary>
		/// The first letter names the row and the second the column, so Xx through Xw form row 0.
		/// Sequential layout with Pack = 1 puts the fields in memory in the same order ToArray
		/// writes them.
		/// </summary>
		public Single Xx;
		public Single Xy;
		public Single Xz;
		public Single Xw;
		public Single Yx;
		public Single Yy;
		public Single Yz;
		public Single Yw;
		public Single Zx;
		public Single Zy;
		public Single Zz;
		public Single Zw;
		public Single Wx;
		public Single Wy;
		public Single Wz;
		public Single Ww;
		
		#endregion

        #region construction

        /// <summary>
        /// Arguments are taken row by row, so a constructor call reads like the matrix written out.
        /// </summary>
        public Matrix(Single xx, Single xy, Single xz, Single xw,
                      Single yx, Single yy, Single yz, Single yw,
                      Single zx, Single zy, Single zz, Single zw,
                      Single wx, Single wy, Single wz, Single ww)
        {
            Xx = xx;
            Xy = xy;
            Xz = xz;
            Xw = xw;
            Yx = yx;
            Yy = yy;
            Yz = yz;
            Yw = yw;
            Zx = zx;
            Zy = zy;
            Zz = zz;
            Zw = zw;
            Wx = wx;
            Wy = wy;
            Wz = wz;
            Ww = ww;
        }

        /// <summary>
        /// Allocates a new 16-element array on every call, with index = row * 4 + column. For
        /// example, Wx, which holds the x translation, lands at index 12.
        /// </summary>
        public Single[] ToArray()
        {
            Single[] m = new Single[16];
            m[0] = this.Xx;
            m[1] = this.Xy;
            m[2] = this.Xz;
            m[3] = this.Xw;
            m[4] = this.Yx;
            m[5] = this.Yy;
            m[6] = this.Yz;
            m[7] = this.Yw;
            m[8] = this.Zx;
            m[9] = this.Zy;
            m[10] = this.Zz;
            m[11] = this.Zw;
            m[12] = this.Wx;
            m[13] = this.Wy;
            m[14] = this.Wz;
            m[15] = this.Ww;
            return m;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets an identity matrix.
        /// </summary>
        public static readonly Matrix Identity =
            new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

        #endregion

        #region operations

        /// <summary>
        /// Laplace expansion along the X row with signs +, -, +, -. Each 3x3 minor keeps rows Y, Z
        /// and W and drops the column of its X element. For Identity, only the Xx term is nonzero,
        /// giving 1 * 1 = 1.
        /// </summary>
        public Single GetDeterminant()
        {
            return Xx * Determinant3X3(Yy, Yz, Yw,
                                       Zy, Zz, Zw,
                                       Wy, Wz, Ww) -

                   Xy * Determinant3X3(Yx, Yz, Yw,
                                       Zx, Zz, Zw,
                                       Wx, Wz, Ww) +

                   Xz * Determinant3X3(Yx, Yy, Yw,
                                       Zx, Zy, Zw,
                                       Wx, Wy, Ww) -

                   Xw * Determinant3X3(Yx, Yy, Yz,
                                       Zx, Zy, Zz,
                                       Wx, Wy, Wz);
        }

        public Boolean IsInversible()
        {
            return IsInversible(EqualEpsilon);
        }

        /// <summary>
        /// The determinant is checked against zero through MathF.Equal with the given tolerance
        /// instead of an exact comparison.
        /// </summary>
        public Boolean IsInversible(Single epsilon)
        {
            return !MathF.Equal(this.GetDeterminant(), 0, epsilon);
        }

        /// <summary>
        /// Swaps rows and columns, so element (r, c) moves to (c, r) and the diagonal stays in
        /// place.
        /// </summary>
        public Matrix Transpose()
        {
            return new Matrix(this.Xx, this.Yx, this.Zx, this.Wx,
                              this.Xy, this.Yy, this.Zy, this.Wy,
                              this.Xz, this.Yz, this.Zz, this.Wz,
                              this.Xw, this.Yw, this.Zw, this.Ww);
        }

        /// <summary>
        /// Builds the adjugate divided by the determinant. c1 to c16 are the signed cofactors of
        /// rows X, Y, Z and W in turn, following the checkerboard sign pattern.
        /// </summary>
        public Matrix Inverse()
        {
            Single c1 = Determinant3X3(Yy, Yz, Yw,
                                       Zy, Zz, Zw,
                                       Wy, Wz, Ww);

            Single c2 = -Determinant3X3(Yx, Yz, Yw,
                                        Zx, Zz, Zw,
                                        Wx, Wz, Ww);

            Single c3 = Determinant3X3(Yx, Yy, Yw,
                                       Zx, Zy, Zw,
                                       Wx, Wy, Ww);

            Single c4 = -Determinant3X3(Yx, Yy, Yz,
                                        Zx, Zy, Zz,
                                        Wx, Wy, Wz);

            Single c5 = -Determinant3X3(Xy, Xz, Xw,
                                        Zy, Zz, Zw,
                                        Wy, Wz, Ww);

            Single c6 = Determinant3X3(Xx, Xz, Xw,
                                       Zx, Zz, Zw,
                                       Wx, Wz, Ww);

            Single c7 = -Determinant3X3(Xx, Xy, Xw,
                                        Zx, Zy, Zw,
                                        Wx, Wy, Ww);

            Single c8 = Determinant3X3(Xx, Xy, Xz,
                                       Zx, Zy, Zz,
                                       Wx, Wy, Wz);

            Single c9 = Determinant3X3(Xy, Xz, Xw,
                                       Yy, Yz, Yw, 
                                       Wy, Wz, Ww);

            Single c10 = -Determinant3X3(Xx, Xz, Xw,
                                         Yx, Yz, Yw,
                                         Wx, Wz, Ww);

            Single c11 = Determinant3X3(Xx, Xy, Xw,
                                        Yx, Yy, Yw,
                                        Wx, Wy, Ww);

            Single c12 = -Determinant3X3(Xx, Xy, Xz,
                                         Yx, Yy, Yz,
                                         Wx, Wy, Wz);

            Single c13 = -Determinant3X3(Xy, Xz, Xw,
                                         Yy, Yz, Yw,
                                         Zy, Zz, Zw);

            Single c14 = Determinant3X3(Xx, Xz, Xw,
                                        Yx, Yz, Yw,
                                        Zx, Zz, Zw);

            Single c15 = -Determinant3X3(Xx, Xy, Xw,
                                         Yx, Yy, Yw,
                                         Zx, Zy, Zw);

            Single c16 = Determinant3X3(Xx, Xy, Xz,
                                        Yx, Yy, Yz,
                                        Zx, Zy, Zz);

            // Holds the reciprocal of the determinant, not the determinant itself. There is no
            // zero check, so a singular matrix gives an infinite reciprocal and non-finite
            // entries.
            Single det = 1f / (Xx * c1 + Xy * c2 + Xz * c3 + Xw * c4);

            // Cofactors are placed transposed. For example, c5, the cofactor for row Y and column
            // X, goes to Xy, so the cofactors of row X fill column X.
            return new Matrix(c1 * det, c5 * det, c9 * det, c13 * det,
                              c2 * det, c6 * det, c10 * det, c14 * det,
                              c3 * det, c7 * det, c11 * det, c15 * det,
                              c4 * det, c8 * det, c12 * det, c16 * det);
        }

        /// <summary>
        /// Compares the sixteen pairs of elements in row order and stops at the first pair
        /// MathF.Equal rejects.
        /// </summary>
        public static Boolean Equal(Matrix a, Matrix b, Single epsilon = EqualEpsilon)
        {
            Boolean value = MathF.Equal(a.Xx, b.Xx, epsilon) &&
                            MathF.Equal(a.Xy, b.Xy, epsilon) &&
                            MathF.Equal(a.Xz, b.Xz, epsilon) &&
                            MathF.Equal(a.Xw, b.Xw, epsilon) &&

                            MathF.Equal(a.Yx, b.Yx, epsilon) &&
                            MathF.Equal(a.Yy, b.Yy, epsilon) &&
                            MathF.Equal(a.Yz, b.Yz, epsilon) &&
                            MathF.Equal(a.Yw, b.Yw, epsilon) &&

                            MathF.Equal(a.Zx, b.Zx, epsilon) &&
                            MathF.Equal(a.Zy, b.Zy, epsilon) &&
                            MathF.Equal(a.Zz, b.Zz, epsilon) &&
                            MathF.Equal(a.Zw, b.Zw, epsilon) &&

                            MathF.Equal(a.Wx, b.Wx, epsilon) &&
                            MathF.Equal(a.Wy, b.Wy, epsilon) &&
                            MathF.Equal(a.Wz, b.Wz, epsilon) &&
                            MathF.Equal(a.Ww, b.Ww, epsilon);

            return value;
        }

        /// <summary>
        /// Each entry (r, c) is the dot product of row r of a with column c of b. The product is
        /// not commutative. With the row-vector convention of TransformOrtho, v * (a * b) applies a
        /// first, then b.
        /// </summary>
        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(DotProduct(a.Xx, a.Xy, a.Xz, a.Xw, b.Xx, b.Yx, b.Zx, b.Wx),
                              DotProduct(a.Xx, a.Xy, a.Xz, a.Xw, b.Xy, b.Yy, b.Zy, b.Wy),
                              DotProduct(a.Xx, a.Xy, a.Xz, a.Xw, b.Xz, b.Yz, b.Zz, b.Wz),
                              DotProduct(a.Xx, a.Xy, a.Xz, a.Xw, b.Xw, b.Yw, b.Zw, b.Ww),

                              DotProduct(a.Yx, a.Yy, a.Yz, a.Yw, b.Xx, b.Yx, b.Zx, b.Wx),
                              DotProduct(a.Yx, a.Yy, a.Yz, a.Yw, b.Xy, b.Yy, b.Zy, b.Wy),
                              DotProduct(a.Yx, a.Yy, a.Yz, a.Yw, b.Xz, b.Yz, b.Zz, b.Wz),
                              DotProduct(a.Yx, a.Yy, a.Yz, a.Yw, b.Xw, b.Yw, b.Zw, b.Ww),

                              DotProduct(a.Zx, a.Zy, a.Zz, a.Zw, b.Xx, b.Yx, b.Zx, b.Wx),
                              DotProduct(a.Zx, a.Zy, a.Zz, a.Zw, b.Xy, b.Yy, b.Zy, b.Wy),
                              DotProduct(a.Zx, a.Zy, a.Zz, a.Zw, b.Xz, b.Yz, b.Zz, b.Wz),
                              DotProduct(a.Zx, a.Zy, a.Zz, a.Zw, b.Xw, b.Yw, b.Zw, b.Ww),

                              DotProduct(a.Wx, a.Wy, a.Wz, a.Ww, b.Xx, b.Yx, b.Zx, b.Wx),
                              DotProduct(a.Wx, a.Wy, a.Wz, a.Ww, b.Xy, b.Yy, b.Zy, b.Wy),
                              DotProduct(a.Wx, a.Wy, a.Wz, a.Ww, b.Xz, b.Yz, b.Zz, b.Wz),
                              DotProduct(a.Wx, a.Wy, a.Wz, a.Ww, b.Xw, b.Yw, b.Zw, b.Ww));
        }

        #endregion

        #region factory

        /// <summary>
        /// Passes the vector's X, Y and Z on as per-axis factors.
        /// </summary>
        public static Matrix CreateScaling(Vector v)
        {
            return CreateScaling(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Uniform scaling uses the same factor on all three axes.
        /// </summary>
        public static Matrix CreateScaling(Single v)
        {
            return CreateScaling(v, v, v);
        }

        /// <summary>
        /// Keeps z at 1, so the z axis is left unscaled.
        /// </summary>
        public static Matrix CreateScaling(Single x, Single y)
        {
            return CreateScaling(x, y, 1);
        }

        /// <summary>
        /// Factors go on the diagonal. Ww stays 1, so the W row adds no translation.
        /// </summary>
        public static Matrix CreateScaling(Single x, Single y, Single z)
        {
            return new Matrix(x, 0, 0, 0,
                              0, y, 0, 0,
                              0, 0, z, 0,
                              0, 0, 0, 1);
        }

        /// <summary>
        /// Translation sits in the W row, which TransformOrtho adds to the point. For example,
        /// CreateTranslate(2, 3, 0) moves (1, 1, 1) to (3, 4, 1).
        /// </summary>
        public static Matrix CreateTranslate(Single x, Single y, Single z)
        {
            return new Matrix(1, 0, 0, 0,
                              0, 1, 0, 0,
                              0, 0, 1, 0,
                              x, y, z, 1);
        }

        /// <summary>
        /// Leaves z untouched by using a zero z offset.
        /// </summary>
        public static Matrix CreateTranslate(Single x, Single y)
        {
            return CreateTranslate(x, y, 0);
        }

        public static Matrix CreateTranslate(Vector v)
        {
            return CreateTranslate(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// With the row-vector convention, x' = x*c + y*s and y' = -x*s + y*c. At angle pi/2, where
        /// c is about 0 and s about 1, (1, 0, 0) maps to about (0, -1, 0).
        /// </summary>
        public static Matrix CreateRotationZ(Single angleInRadians)
        {
            Single c = MathF.Cos(angleInRadians);
            Single s = MathF.Sin(angleInRadians);

            return new Matrix(c, -s, 0, 0,
                              s, c, 0, 0,
                              0, 0, 1, 0,
                              0, 0, 0, 1);
        }

        /// <summary>
        /// Same pattern in the XZ plane, with -s at Xz and s at Zx.
        /// </summary>
        public static Matrix CreateRotationY(Single angleInRadians)
        {
            Single c = MathF.Cos(angleInRadians);
            Single s = MathF.Sin(angleInRadians);

            return new Matrix(c, 0, -s, 0,
                              0, 1, 0, 0,
                              s, 0, c, 0,
                              0, 0, 0, 1);
        }

        /// <summary>
        /// Same pattern in the YZ plane, with -sin at Yz and sin at Zy.
        /// </summary>
        public static Matrix CreateRotationX(Single angleInRadians)
        {
            Single cosAngle = MathF.Cos(angleInRadians);
            Single sinAngle = MathF.Sin(angleInRadians);

            return new Matrix(1f, 0.0f, 0.0f, 0.0f,
                              0.0f, cosAngle, -sinAngle, 0f,
                              0.0f, sinAngle, cosAngle, 0.0f,
                              0.0f, 0.0f, 0.0f, 1.0f);
        }

        #endregion

        #region transforms

        /// <summary>
        /// Returns a new array of the same length and leaves the input unchanged. An empty input
        /// gives an empty result, and a null input fails when Length is read.
        /// </summary>
        public Vector[] TransformVectors(Vector[] value)
        {
            Vector[] result = new Vector[value.Length];

            for (int i = 0; i < result.Length; i++)
            {
                // The ref local writes the product straight into the result slot.
                ref Vector t = ref result[i];

                // The product uses the Vector-by-Matrix operator with this matrix on the right.
                t = value[i] * this;
            }

            return result;
        }

        /// <summary>
        /// Treats v as a row vector with an implicit w of 1, so the W row adds translation. The
        /// fourth column (Xw, Yw, Zw, Ww) is never read and no division by w happens, so only
        /// affine parts of m take effect.
        /// </summary>
        public static Vector TransformOrtho(Vector v, Matrix m)
        {
            return new Vector(v.X * m.Xx + v.Y * m.Yx + v.Z * m.Zx + m.Wx,
                              v.X * m.Xy + v.Y * m.Yy + v.Z * m.Zy + m.Wy,
                              v.X * m.Xz + v.Y * m.Yz + v.Z * m.Zz + m.Wz);
        }

        #endregion

        #region internals

        private static Single DotProduct(Single x1, Single y1, Single z1, Single w1, Single x2, Single y2, Single z2, Single w2)
        {
            return x1 * x2 + y1 * y2 + z1 * z2 + w1 * w2;
        }

        /// <summary>
        /// Rule of Sarrus: the three down-right diagonal products minus the three up-right ones.
        /// For example, a diagonal matrix with entries 2, 3 and 4 gives 24.
        /// </summary>
        private static Single Determinant3X3(Single xx, Single xy, Single xz,
                                     Single yx, Single yy, Single yz,
                                     Single zx, Single zy, Single zz)
        {
            return xx * yy * zz + xy * yz * zx + yx * zy * xz - zx * yy * xz - xy * yx * zz - zy * yz * xx;
        }
        
		#endregion
	}
}
