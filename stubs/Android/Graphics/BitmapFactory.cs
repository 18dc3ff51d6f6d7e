// Part of the Android stand-in: decodes images with the StbImageSharp package. The device has
// the baseline density, so a bitmap keeps the file's pixel size whether InScaled is set or not.
using System.IO;
using StbImageSharp;

namespace Android.Graphics
{
	public static class BitmapFactory
	{
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
			var pixels = new int[image.Width * image.Height];
			for (var i = 0; i < pixels.Length; i++)
			{
				var rgba = image.Data;
				pixels[i] = rgba[i * 4 + 3] << 24 | rgba[i * 4] << 16 | rgba[i * 4 + 1] << 8 | rgba[i * 4 + 2];
			}

			return new Bitmap(image.Width, image.Height, pixels);
		}

		public class Options
		{
			public bool InScaled { get; set; }
		}
	}
}
