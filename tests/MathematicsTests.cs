/*
 * Unit tests for the math types: a row vector times a perspective matrix with division by w, the
 * inverse that undoes it, cross product and length, and the bounds box that grows from tested
 * points, checks containment and overlap, halves itself and gives the corners and triangle indexes
 * of a rectangle. Each test builds its values directly and shares no state with the others.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Xunit;

namespace Branonia.Tests
{
	public class MathematicsTests
	{
		[Fact]
		public void VectorThroughPerspectiveMatrixIsDividedByWAndComesBackThroughTheInverse()
		{
			// The projection CameraPerspective builds: fov pi/2, near 1, far 101, square viewport.
			var projection = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 101f / 100f, 1, 0, 0, -101f / 100f, 0);
			var point = new Vector(10, -20, 50);

			// With the row vector (10, -20, 50, 1), the third and fourth columns give z' = 50 *
			// 1.01 - 1.01 and w' = 50, so the asserted results are 10 / 50 = 0.2, -20 / 50 = -0.4
			// and z' / 50.
			var projected = point * projection;

			Assert.Equal(0.2f, projected.X, 4);
			Assert.Equal(-0.4f, projected.Y, 4);
			Assert.Equal((50 * 1.01f - 1.01f) / 50, projected.Z, 4);

			// The inverse maps (0.2, -0.4, 0.9898, 1) to (0.2, -0.4, 1, w) with w = (1.01 -
			// 0.9898) / 1.01, about 0.02, and dividing by w gives (10, -20, 50). That small w
			// magnifies float error, which is why Z is checked to two decimals only.
			var back = projected * projection.Inverse();
			Assert.Equal(10f, back.X, 3);
			Assert.Equal(-20f, back.Y, 3);
			Assert.Equal(50f, back.Z, 2);
		}

		[Fact]
		public void VectorCrossProductAndLength()
		{
			Assert.Equal(1f, Vector.CrossProduct(new Vector(1, 0, 0), new Vector(0, 1, 0)).Z);
			// The two-argument vector is treated as planar here: sqrt(6 * 6 + 8 * 8) = 10.
			Assert.Equal(10f, (new Vector(6, 8) - new Vector(0, 0)).GetLength());
			Assert.Equal(1f, new Vector(0, 3, 4).Normalize().GetLength(), 5);
		}

		[Fact]
		public void BoundsStayEmptyUntilTestedThenGrow()
		{
			var bounds = new Bounds();
			Assert.False(bounds.IsValid());

			bounds.Test(new Vector(1, 2, 3));
			Assert.True(bounds.IsValid());
			// After (1, 2, 3), (-1, 5, 3) and (4, 0, 3), the minimum is (-1, 0, 3) and the maximum
			// is (4, 5, 3), so the size is (5, 5, 0).
			bounds.Test(new[] { new Vector(-1, 5, 3), new Vector(4, 0, 3) });
			Assert.Equal(new Vector(-1, 0, 3), bounds.Min);
			Assert.Equal(new Vector(5, 5, 0), bounds.GetSize());

			bounds.Clear();
			Assert.False(bounds.IsValid());
		}

		[Fact]
		public void BoundsCrossContainsAndDivide()
		{
			var cube = new Bounds(new Vector(-8, -8, -8), new Vector(8, 8, 8));
			var flat = new Bounds(-4, -6, 2, 0);

			Assert.True(cube.Contains(flat));
			Assert.False(flat.Contains(cube));
			Assert.True(Bounds.Cross(flat, cube));
			// This box starts at x = 3, past flat's largest x of 2, so the two do not overlap.
			Assert.False(Bounds.Cross(flat, new Bounds(3, -6, 5, 0)));
			// This box has the same x and y range as flat but lies at z 1 to 2, so overlap is also
			// decided on z.
			Assert.False(Bounds.Cross(flat, new Bounds(new Vector(-4, -6, 1), new Vector(2, 0, 2))));

			// The split is at the x midpoint, 0: halves[0] is the lower half and halves[1] the
			// upper one.
			var halves = cube.DivideX();
			Assert.Equal(new Vector(0, 8, 8), halves[0].Max);
			Assert.Equal(new Vector(0, -8, -8), halves[1].Min);
			halves = cube.DivideY();
			Assert.Equal(new Vector(8, 0, 8), halves[0].Max);
			Assert.Equal(new Vector(-8, 0, -8), halves[1].Min);
		}

		[Fact]
		public void QuadHelpersGiveCyclicCornersAndTwoTriangles()
		{
			var corners = Bounds.CreateVertices(new Bounds(1, 2, 4, 6));

			Assert.Equal(new[] { new Vector(1, 2), new Vector(4, 2), new Vector(4, 6), new Vector(1, 6) }, corners);
			Assert.Equal(new ushort[] { 0, 1, 2, 0, 2, 3 }, Bounds.CreateTrianglesIndexes());

			// Every triangle winds the same way, so the quad is not a bow tie.
			var indexes = Bounds.CreateTrianglesIndexes();
			// For the corners (1,2), (4,2), (4,6) and (1,6), both triangles have edge vectors
			// whose cross product is 12 on z: (3,0) x (3,4) and (3,4) x (0,4).
			for (var i = 0; i < indexes.Length; i += 3)
				Assert.True(Vector.CrossProduct(corners[indexes[i + 1]] - corners[indexes[i]], corners[indexes[i + 2]] - corners[indexes[i]]).Z > 0);
		}
	}
}
