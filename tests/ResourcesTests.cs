/*
 * Builds a zip in a temporary file and reads a texture, a sound and raw bytes back through the
 * Android bundle. Requests for entries that do not exist return null.
 */
using System;
using System.IO;
using System.IO.Compression;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.Resources.MG.Android;
using Branonia.Framework.SoundAdapter.Android;
using Xunit;
using Color = Microsoft.Xna.Framework.Color;

namespace Branonia.Tests
{
	public class ResourcesTests
	{
		private static string Data(string name)
		{
			return Path.Combine(AppContext.BaseDirectory, "data", name);
		}

		[Fact]
		public void ZipBundleReadsTexturesSoundsAndBytes()
		{
			var zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
			using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			{
				archive.CreateEntryFromFile(Data("pixels.png"), "images/pixels.png");
				archive.CreateEntryFromFile(Data("silence.mp3"), "click.mp3");
				using (var writer = new StreamWriter(archive.CreateEntry("scene.moonscene").Open()))
					writer.Write("raw");
			}

			// Both static contexts are set before the bundle is created.
			AndroidResourceBundle.Context = new Android.Content.Context();
			AndroidSoundEffectInstance.Context = AndroidResourceBundle.Context;
			var bundle = new AndroidResourceZipBundle(zip);

			Gpu.Run(device =>
			{
				// The texture and sound are asked for without extensions, while the entries are
				// stored as .png and .mp3; raw bytes are asked for by their full entry name.
				var texture = (MonoGameTexture)bundle.LoadTexture(null, "images/pixels");
				Assert.Equal(4, texture.Texture.Width);
				Assert.Equal(2, texture.Texture.Height);
				Assert.Equal(0.75f, texture.XScale);
				Assert.Equal(1f, texture.YScale);
				var pixels = new Color[8];
				// The checked indexes count row by row across the 4 by 2 data.
				texture.Texture.GetData(pixels);
				Assert.Equal(new Color(100, 50, 25, 128), pixels[0]);
				Assert.Equal(new Color(0, 0, 255, 255), pixels[2]);
				Assert.Equal(new Color(0, 0, 0, 0), pixels[3]);
				Assert.Equal(new Color(0, 0, 0, 0), pixels[6]);

				Assert.Null(bundle.LoadTexture(null, "images/missing"));
			});

			var instance = bundle.LoadSoundEffect("click").CreateInstance();
			Assert.InRange(instance.Duration, 0.45f, 0.65f);
			instance.Play(false);
			// Right after Play(false), the instance is not reported as stopped.
			Assert.False(instance.IsStopped);

			using (var reader = new StreamReader(bundle.LoadBytes("scene.moonscene")))
				Assert.Equal("raw", reader.ReadToEnd());
			Assert.Null(bundle.LoadBytes("missing.moonscene"));
		}
	}
}
