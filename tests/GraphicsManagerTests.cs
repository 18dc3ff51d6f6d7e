using System;
using System.IO;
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
		private class Quad : IGeometryItem
		{
			public IBatchItem[] BatchItems { get; set; }

			public bool AdditiveBlend { get; set; }

			public float ZOrder { get; set; }

			public Matrix[] Tranfsorms { get; set; }

			public int RendeQueue { get; set; }

			public Bounds Bounds = new Bounds();

			public Bounds GetBounds()
			{
				return Bounds;
			}

			public string Id { get; set; }

			public int GeometryNodeId { get; set; }

			public bool GetVisiblity()
			{
				return true;
			}
		}

		[Fact]
		public void TreeItemIsDrawnWithItsTextureAtItsProjectedPlace()
		{
			Gpu.Run(device =>
			{
				var manager = new GraphicsManager();
				manager.Driver = RenderingFacade.Instance.Factory.CreateDriver(new MonoGameNativeWindow(device));
				manager.ClearTransforms();
				var content = new ContentBundle(manager, "Content");
				Texture texture;
				using (var png = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "data", "pixels.png")))
					texture = content.LoadTexture(png, false);

				// Every corner samples the middle of the blue texel, (2, 0) of the 3x2 image.
				var corners = new[] { new Vector(600, -300), new Vector(700, -300), new Vector(700, -400), new Vector(600, -400) };
				var vertices = new SpriteBatchedVertex[4];
				var quad = new Quad { Id = "quad", GeometryNodeId = -1 };
				for (var i = 0; i < 4; i++)
				{
					vertices[i] = new SpriteBatchedVertex(corners[i], 0xffffffff, 2.5f / 3, 0.25f, false);
					quad.Bounds.Test(corners[i]);
				}
				quad.BatchItems = new IBatchItem[] { new BatchItem { Texture = texture, Vertices = vertices } };
				manager.GeometryTree.Update(quad);

				var camera = new CameraPerspective { ViewPortWidth = 64, ViewPortHeight = 64 };
				camera.Apply();
				var pixels = Gpu.Draw(device, () =>
				{
					manager.Driver.Clear(0xff000000, 1);
					manager.Render(manager.Driver, camera);
					manager.Driver.Finish();
				});

				var centre = camera.SceneToViewPort(new Vector(650, -350));
				var outside = camera.SceneToViewPort(new Vector(550, -350));
				Assert.Equal(new Color(0, 0, 255, 255), Gpu.At(pixels, (int)centre.X, (int)centre.Y));
				Assert.Equal(new Color(0, 0, 0, 0), Gpu.At(pixels, (int)outside.X, (int)outside.Y));
				Assert.InRange(centre.X, 32, 64);
				Assert.InRange(centre.Y, 0, 32);
			});
		}
	}
}
