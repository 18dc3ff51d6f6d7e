// Part of the Android stand-in: a bitmap of packed ARGB ints, alpha in the top byte.
using System;

namespace Android.Graphics
{
	public class Bitmap : IDisposable
	{
		internal readonly int[] Pixels;

		internal Bitmap(int width, int height, int[] pixels)
		{
			Width = width;
			Height = height;
			Pixels = pixels;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			return new Bitmap(width, height, new int[width * height]);
		}

		/// <summary>
		/// Copies the width by height area at (x, y) into pixels, stride ints a row, from offset on.
		/// </summary>
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (var row = 0; row < height; row++)
				Array.Copy(Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
		}

		public void Recycle()
		{
		}

		public void Dispose()
		{
		}

		public class Config
		{
			public static readonly Config Argb8888 = new Config();
		}
	}
}
