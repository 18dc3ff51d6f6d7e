/*
 * GPU tests of the MonoGame driver, covering both the solid-effect triangle path and the
 * sprite-batch path. Each scene is drawn into an offscreen target through Gpu.Draw and checked by
 * reading single pixels. PixelProjection makes vertex coordinates equal to pixel positions in a 64
 * by 64 area.
 */
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Branonia.Framework.Mathematics.Matrix;
using Vector = Branonia.Framework.Mathematics.Vector;

namespace Branonia.Tests
{
	public class RenderingTests
	{
		/// <summary>
		/// Maps 0..64 pixels to clip space, y down.
		/// </summary>
		public static readonly Matrix PixelProjection = Matrix.CreateScaling(2 / 64f, -2 / 64f, 1) * Matrix.CreateTranslate(-1, 1, 0);

		/// <summary>
		/// Returns four corners at depth 0.5, with texture coordinates 0 to 1, ordered so that
		/// indexes 0, 1, 2, 0, 2, 3 cover the rectangle.
		/// </summary>
		private static RenderVertex[] Quad(float x0, float y0, float x1, float y1, uint color)
		{
			return new[]
			{
				new RenderVertex(new Vector(x0, y0, 0.5f), color, 0, 0), new RenderVertex(new Vector(x1, y0, 0.5f), color, 1, 0),
				new RenderVertex(new Vector(x1, y1, 0.5f), color, 1, 1), new RenderVertex(new Vector(x0, y1, 0.5f), color, 0, 1),
			};
		}

		[Fact]
		public void DriverClearsAndDrawsTrianglesWithTheSolidEffect()
		{
			Gpu.Run(device =>
			{
				var factory = RenderingFacade.Instance.Factory;
				var driver = factory.CreateDriver(new MonoGameNativeWindow(device));
				var solid = factory.CreateSolidEffect(driver);
				var pixels = Gpu.Draw(device, () =>
				{
					// A packed colour reads back with its low byte as red: 0xff0000ff is red, and
					// this clear value reads back as (0x60, 0x40, 0x20).
					driver.Clear(0xff204060, 1);
					driver.Effect = solid;
					driver.ProjectionTransform = PixelProjection;
					driver.VertexBuffer = factory.CreateVertexBuffer(driver, Quad(0, 0, 32, 64, 0xff0000ff), new ushort[] { 0, 1, 2, 0, 2, 3 }, true);
					driver.Render(RenderPrimitiveType.TriangleList, 0);
					driver.Finish();
				});

				// The quad covers x 0 to 32, so pixel (10, 30) is red and pixel (50, 30) shows the
				// clear colour.
				Assert.Equal(new Color(255, 0, 0, 255), Gpu.At(pixels, 10, 30));
				Assert.Equal(new Color(0x60, 0x40, 0x20, 0), Gpu.At(pixels, 50, 30));

				// SetEffect draws through the modelview matrix it is given.
				pixels = Gpu.Draw(device, () =>
				{
					driver.Clear(0xff204060, 1);
					driver.ProjectionTransform = PixelProjection;
					((MonoGameRenderDriver)driver).SetEffect(solid, Matrix.CreateTranslate(32, 0, 0));
					driver.VertexBuffer = factory.CreateVertexBuffer(driver, Quad(0, 0, 32, 64, 0xff0000ff), new ushort[] { 0, 1, 2, 0, 2, 3 }, true);
					driver.Render(RenderPrimitiveType.TriangleList, 0);
					driver.Finish();
				});
				Assert.Equal(new Color(0x60, 0x40, 0x20, 0), Gpu.At(pixels, 10, 30));
				Assert.Equal(new Color(255, 0, 0, 255), Gpu.At(pixels, 50, 30));
			});
		}

		[Fact]
		public void SpriteBatchDrawsEachQuadThroughItsTransformWithHighlightAndAdditiveBlend()
		{
			Gpu.Run(device =>
			{
				var factory = RenderingFacade.Instance.Factory;
				var driver = factory.CreateDriver(new MonoGameNativeWindow(device));
				var white = new Texture2D(device, 2, 2);
				white.SetData(new[] { Color.White, Color.White, Color.White, Color.White });
				var effect = factory.CreateSpriteBatchEffect(driver);
				var indexes = factory.CreateSpriteBatchIndexBuffer(driver);
				indexes.SetIndices(new ushort[] { 0, 1, 2, 0, 2, 3 });
				var highlighted = new SpriteBatchedVertex[4];
				var added = new SpriteBatchedVertex[4];
				var corners = new[] { new Vector(0, 0), new Vector(8, 0), new Vector(8, 8), new Vector(0, 8) };
				for (var i = 0; i < 4; i++)
				{
					// Scaling the corners by 0.125 turns the 0 to 8 corners into texture
					// coordinates 0 to 1. The last argument selects an entry of effect.Transforms:
					// 1 for the highlighted quad and 2 for the added one.
					highlighted[i] = new SpriteBatchedVertex(corners[i], 0xffff0000, corners[i] * 0.125f, true, 1);
					added[i] = new SpriteBatchedVertex(corners[i], 0xff006400, corners[i] * 0.125f, false, 2);
				}

				var pixels = Gpu.Draw(device, () =>
				{
					driver.Clear(0xff000064, 1);
					effect.HighlightColor = new Branonia.Framework.Mathematics.Color(0, 255, 0, 255);
					effect.HighlightLevel = 1;
					effect.ProjectionTransform = PixelProjection;
					effect.ModelTransform = Matrix.CreateTranslate(4, 4, 0);
					// Each quad is first moved by the ModelTransform offset of 4, so the
					// highlighted quad covers 14 to 22 and the added quad covers 44 to 52.
					effect.Transforms = new[] { Matrix.Identity, Matrix.CreateTranslate(10, 10, 0), Matrix.CreateTranslate(40, 40, 0) };
					effect.Texture = new MonoGameTexture(white);
					foreach (var quad in new[] { highlighted, added })
					{
						if (quad == added)
							driver.SetAdditiveBlend();
						else
							driver.SetAlphaBlend();
						var vertexes = factory.CreateSpriteBatchVertexBuffer(driver, 4);
						vertexes.UpdateVertexes(0, quad, 4);
						effect.ApplyParameters(driver);
						effect.ApplyVertexBuffer(driver, vertexes);
						effect.Draw(driver, indexes, 0, 2);
					}
				});

				// At HighlightLevel 1, the highlighted quad shows the pure highlight green.
				Assert.Equal(new Color(0, 255, 0, 255), Gpu.At(pixels, 18, 18));
				// The additive quad adds green 0x64 to the clear colour's red 100, giving (100,
				// 100, 0).
				Assert.Equal(new Color(100, 100, 0, 255), Gpu.At(pixels, 48, 48));
				// Pixel (12, 12) lies before the first quad and pixel (30, 30) lies between the
				// two, so both keep the clear colour.
				Assert.Equal(new Color(100, 0, 0, 0), Gpu.At(pixels, 12, 12));
				Assert.Equal(new Color(100, 0, 0, 0), Gpu.At(pixels, 30, 30));
			});
		}
	}
}
