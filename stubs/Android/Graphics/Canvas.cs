// Part of the Android stand-in: draws into a bitmap.
namespace Android.Graphics
{
	public class Canvas
	{
		private readonly Bitmap _bitmap;

		public Canvas(Bitmap bitmap)
		{
			_bitmap = bitmap;
		}

		public void DrawARGB(int a, int r, int g, int b)
		{
			// This stub replaces each pixel with the colour, while Android's drawARGB draws it
			// over the bitmap in source-over mode; the two agree only for opaque colours.
			for (var i = 0; i < _bitmap.Pixels.Length; i++)
				_bitmap.Pixels[i] = a << 24 | r << 16 | g << 8 | b;
		}

		/// <summary>
		/// Draws the bitmap with its top-left corner at (left, top), over what is there.
		/// </summary>
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			for (var y = 0; y < bitmap.Height; y++)
			{
				for (var x = 0; x < bitmap.Width; x++)
				{
					var tx = x + (int)left;
					var ty = y + (int)top;
					if (tx < 0 || ty < 0 || tx >= _bitmap.Width || ty >= _bitmap.Height)
						continue;

					var source = (uint)bitmap.Pixels[y * bitmap.Width + x];
					var target = (uint)_bitmap.Pixels[ty * _bitmap.Width + tx];
					var alpha = source >> 24;
					uint result = 0;
					for (var shift = 0; shift < 32; shift += 8)
					{
						var s = (source >> shift) & 0xff;
						var t = (target >> shift) & 0xff;
						var blend = shift == 24 ? s + t * (255 - alpha) / 255 : (s * alpha + t * (255 - alpha)) / 255;
						result |= blend << shift;
					}

					_bitmap.Pixels[ty * _bitmap.Width + tx] = (int)result;
				}
			}
		}
	}

	public class Paint
	{
	}

	public class Rect
	{
	}
}
