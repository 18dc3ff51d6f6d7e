// Stand-in for the Spine runtime's attachments, which no registry serves: only the region
// attachment, a textured rectangle on a bone, is drawn by the Objects part's SpineSkeletonAdapter.
using System;

namespace Spine
{
	public abstract class Attachment
	{
		public readonly string Name;

		protected Attachment(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// A rectangle of Width by Height centred at (X, Y) in its bone, turned by Rotation degrees
	/// and scaled. Corners come in the order bottom-left, top-left, top-right, bottom-right, as
	/// x, y pairs; UVs holds the matching texture corners.
	/// </summary>
	public class RegionAttachment : Attachment
	{
		public float X, Y, Rotation, ScaleX = 1, ScaleY = 1, Width, Height;
		public float RegionOffsetX, RegionOffsetY, RegionWidth, RegionHeight, RegionOriginalWidth, RegionOriginalHeight;
		public object RendererObject;
		public readonly float[] UVs = new float[8];
		private readonly float[] _offset = new float[8];

		public RegionAttachment(string name)
			: base(name)
		{
		}

		/// <summary>
		/// A region stored turned a quarter clockwise on its page has its corners moved round one
		/// place.
		/// </summary>
		public void SetUVs(float u, float v, float u2, float v2, bool rotate)
		{
			var corners = rotate
				? new[] { u, v, u2, v, u2, v2, u, v2 }
				: new[] { u, v2, u, v, u2, v, u2, v2 };
			Array.Copy(corners, UVs, 8);
		}

		/// <summary>
		/// Works out the corners in bone space: the packed part of the region lies at its offset
		/// inside the original image, which fills the rectangle.
		/// </summary>
		public void UpdateOffset()
		{
			var regionScaleX = Width / RegionOriginalWidth * ScaleX;
			var regionScaleY = Height / RegionOriginalHeight * ScaleY;
			var x1 = -Width / 2 * ScaleX + RegionOffsetX * regionScaleX;
			var y1 = -Height / 2 * ScaleY + RegionOffsetY * regionScaleY;
			var x2 = x1 + RegionWidth * regionScaleX;
			var y2 = y1 + RegionHeight * regionScaleY;
			var corners = new[] { x1, y1, x1, y2, x2, y2, x2, y1 };
			var radians = Rotation * (float)Math.PI / 180;
			var cos = (float)Math.Cos(radians);
			var sin = (float)Math.Sin(radians);
			for (var i = 0; i < 8; i += 2)
			{
				_offset[i] = X + cos * corners[i] - sin * corners[i + 1];
				_offset[i + 1] = Y + sin * corners[i] + cos * corners[i + 1];
			}
		}

		/// <summary>
		/// The corners through the bone's world transform, moved by (x, y).
		/// </summary>
		public void ComputeWorldVertices(float x, float y, Bone bone, float[] worldVertices)
		{
			for (var i = 0; i < 8; i += 2)
			{
				worldVertices[i] = bone.A * _offset[i] + bone.B * _offset[i + 1] + bone.WorldX + x;
				worldVertices[i + 1] = bone.C * _offset[i] + bone.D * _offset[i + 1] + bone.WorldY + y;
			}
		}
	}
}
