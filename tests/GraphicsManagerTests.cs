/*
 * Tests GraphicsManager drawing on a GPU device and the perspective camera's projection. Manager
 * gives a manager on the device's driver plus the 3x2 test image as a texture. Render clears,
 * renders through a camera and finishes into the target. Each test reads pixels where the camera
 * projects scene points, so the expected colours depend on SceneToViewPort agreeing with the
 * render. Quads are placed right of the scene centre and sample the image's blue texel.
 */
using System;
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Xunit;
using Bounds = Branonia.Framework.Mathematics.Geometry.Bounds;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Branonia.Framework.Mathematics.Matrix;
using Vector = Branonia.Framework.Mathematics.Vector;

namespace Branonia.Tests
{
	public class GraphicsManagerTests
	{
		/// <summary>
		/// Minimal geometry item: always visible, with a public Bounds that GetBounds returns and
		/// that the test grows corner by corner.
		/// </summary>
		private class Quad : IGeometryItem
		{
			public IBatchItem[] BatchItems { get; set; }

			public bool AdditiveBlend { get; set; }

			public float ZOrder { get; set; }

			public Matrix[] Tranfsorms { get; set; }

			public int RenderQueue { get; set; }

			public Bounds Bounds = new Bounds();

			public Bounds GetBounds()
			{
				return Bounds;
			}

			public string Id { get; set; }

			public int GeometryNodeId { get; set; }

			public bool GetVisibility()
			{
				return true;
			}
		}

		/// <summary>
		/// A manager on the device's driver, and the 3x2 test image loaded through it.
		/// </summary>
		private static GraphicsManager Manager(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, out Texture texture)
		{
			var manager = new GraphicsManager();
			manager.Driver = RenderingFacade.Instance.Factory.CreateDriver(new MonoGameNativeWindow(device));
			manager.ClearTransforms();
			using (var png = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "data", "pixels.png")))
				texture = new ContentBundle(manager, "Content").LoadTexture(png, false);
			return manager;
		}

		/// <summary>
		/// Renders the manager through the camera into a 64 by 64 target.
		/// </summary>
		private static Color[] Render(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, GraphicsManager manager, CameraPerspective camera)
		{
			return Gpu.Draw(device, () =>
			{
				manager.Driver.Clear(0xff000000, 1);
				manager.Render(manager.Driver, camera);
				manager.Driver.Finish();
			});
		}

		[Fact]
		public void TreeItemIsDrawnWithItsTextureAtItsProjectedPlace()
		{
			Gpu.Run(device =>
			{
				Texture texture;
				var manager = Manager(device, out texture);

				// Every corner samples the middle of the blue texel, (2, 0) of the 3x2 image.
				var corners = new[] { new Vector(600, -300), new Vector(700, -300), new Vector(700, -400), new Vector(600, -400) };
				var vertices = new SpriteBatchedVertex[4];
				var quad = new Quad { Id = "quad", GeometryNodeId = -1 };
				for (var i = 0; i < 4; i++)
				{
					// u = 2.5/3 is the middle of the third of three columns, and v = 0.25 is the
					// middle of the top one of two rows.
					vertices[i] = new SpriteBatchedVertex(corners[i], 0xffffffff, 2.5f / 3, 0.25f, false);
					quad.Bounds.Test(corners[i]);
				}
				quad.BatchItems = new IBatchItem[] { new BatchItem { Texture = texture, Vertices = vertices } };
				// Update places the item in the manager's geometry tree, from which Render draws
				// it.
				manager.GeometryTree.Update(quad);

				var camera = new CameraPerspective { ViewPortWidth = 64, ViewPortHeight = 64 };
				camera.Apply();
				var pixels = Render(device, manager, camera);

				var centre = camera.SceneToViewPort(new Vector(650, -350));
				// x 550 is 50 units left of the quad's left edge at 600.
				var outside = camera.SceneToViewPort(new Vector(550, -350));
				Assert.Equal(new Color(0, 0, 255, 255), Gpu.At(pixels, (int)centre.X, (int)centre.Y));
				Assert.Equal(new Color(0, 0, 0, 0), Gpu.At(pixels, (int)outside.X, (int)outside.Y));
				// The quad lies right of and above the scene centre at (512, -384), so its centre
				// projects into the right and top halves of the 64 by 64 view.
				Assert.InRange(centre.X, 32, 64);
				Assert.InRange(centre.Y, 0, 32);
			});
		}

		[Fact]
		public void NarrowerFovZoomsIn()
		{
			var wide = new CameraPerspective { ViewPortWidth = 64, ViewPortHeight = 64 };
			var narrow = new CameraPerspective { ViewPortWidth = 64, ViewPortHeight = 64, Fov = (float)Math.PI / 3 };
			wide.Apply();
			narrow.Apply();

			var point = new Vector(612, -384);
			// The point is 100 units right of the centre: the default camera maps it to 32 +
			// 100/768·32 ≈ 36.17, and Fov π/3 stretches that offset by √3, to ≈ 39.22.
			Assert.Equal(32 + 100 / 768f * 32, wide.SceneToViewPort(point).X, 2);
			Assert.Equal(32 + 100 / 768f * 32 * (float)Math.Sqrt(3), narrow.SceneToViewPort(point).X, 2);
		}

		/// <summary>
		/// Canvases record their draws as graphics objects: textured triangles draw with their
		/// texture, a triangle buffer with the canvas colour, and the canvas sorts by its nearest
		/// point, or by its first one with UseFirstZ.
		/// </summary>
		[Fact]
		public void CanvasDrawsWithItsTextureAndColourAndSortsByItsNearestPoint()
		{
			Gpu.Run(device =>
			{
				Texture texture;
				var manager = Manager(device, out texture);

				var nearest = manager.CreateCanvas(false, false);
				nearest.Clear();
				// The depths are 5, 3 and 4, and the nearest, smallest one gives Z 3; with the
				// second argument true, the first point's 5 is used instead.
				nearest.DrawTriangles(new[] { new RenderVertex(new Vector(-9000, 0, 5), 0, 0, 0), new RenderVertex(new Vector(-9000, 1, 3), 0, 0, 0), new RenderVertex(new Vector(-9001, 0, 4), 0, 0, 0) }, new ushort[] { 0, 1, 2 }, null);
				Assert.Equal(3, nearest.Z);
				var first = manager.CreateCanvas(false, true);
				first.Clear();
				first.DrawEdges(new[] { new Vector(-9000, 0, 5), new Vector(-9000, 1, 3) });
				Assert.Equal(5, first.Z);

				// Every corner samples the middle of the blue texel, (2, 0) of the 3x2 image; without
				// UseTransform the canvas transform is baked into the triangles.
				var uv = new Vector(2.5f / 3, 0.25f);
				foreach (var x in new[] { 600, 800 })
				{
					// The first argument is true only for the canvas at x 600, so the one at x 800
					// exercises the baked path; both must sample blue.
					var textured = manager.CreateCanvas(x == 600, true);
					textured.Clear();
					textured.Texture = texture;
					// Indexes 0,1,2 and 0,2,3 split the quad into two triangles along its
					// diagonal.
					textured.DrawTriangles(new[] { new Vector(x, -300), new Vector(x + 100, -300), new Vector(x + 100, -400), new Vector(x, -400) }, new[] { uv, uv, uv, uv }, new ushort[] { 0, 1, 2, 0, 2, 3 });
					textured.Reorder();
				}
				var tinted = manager.CreateCanvas(false, true);
				tinted.Clear();
				tinted.Color = new Branonia.Framework.Mathematics.Color(255, 0, 0, 255);
				// White vertices make the red result hold whether the canvas colour tints or
				// replaces the vertex colours.
				var white = new[] { new Vector(300, -300), new Vector(400, -300), new Vector(400, -400), new Vector(300, -400) }.Select(p => new RenderVertex(p, uint.MaxValue, 0, 0)).ToArray();
				tinted.DrawTriangles(white, new ushort[] { 0, 1, 2, 0, 2, 3 }, null);
				tinted.Reorder();

				var camera = new CameraPerspective { ViewPortWidth = 64, ViewPortHeight = 64 };
				camera.Apply();
				var pixels = Render(device, manager, camera);

				var blue = camera.SceneToViewPort(new Vector(650, -350));
				var bakedBlue = camera.SceneToViewPort(new Vector(850, -350));
				var red = camera.SceneToViewPort(new Vector(350, -350));
				Assert.Equal(new Color(0, 0, 255, 255), Gpu.At(pixels, (int)blue.X, (int)blue.Y));
				Assert.Equal(new Color(0, 0, 255, 255), Gpu.At(pixels, (int)bakedBlue.X, (int)bakedBlue.Y));
				Assert.Equal(new Color(255, 0, 0, 255), Gpu.At(pixels, (int)red.X, (int)red.Y));
			});
		}
	}
}
