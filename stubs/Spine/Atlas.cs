// Stand-in for the Spine runtime's texture atlas, which no registry serves: reads a
// libGDX-style atlas (pages, then their regions) as the Objects part's SpineSkeletonAdapter hands it over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Spine
{
	/// <summary>
	/// Loads the texture of each page; it sets the page's rendererObject, width and height.
	/// </summary>
	public interface TextureLoader
	{
		void Load(AtlasPage page, string path);

		void Unload(object texture);
	}

	public class AtlasPage
	{
		public string name;
		public object rendererObject;
		public int width;
		public int height;
	}

	/// <summary>
	/// A packed image on a page. The UVs are the page-relative corners of the packed rectangle;
	/// the offset and original size tell where the packed part lies in the image before
	/// whitespace was stripped.
	/// </summary>
	public class AtlasRegion
	{
		public AtlasPage page;
		public string name;
		public int x, y, width, height;
		public int originalWidth, originalHeight;
		public float offsetX, offsetY;
		public bool rotate;
		public int index;
		public float u, v, u2, v2;
	}

	/// <summary>
	/// The format: a page is its image file name and then "key: value" header lines (size,
	/// format, filter, repeat); each region is its name and then indented "key: value" lines (xy,
	/// size, orig, offset, rotate, index). A blank line ends a page.
	/// </summary>
	public class Atlas
	{
		private readonly List<AtlasRegion> _regions = new List<AtlasRegion>();

		public Atlas(TextReader reader, string dir, TextureLoader textureLoader)
		{
			AtlasPage page = null;
			AtlasRegion region = null;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Trim().Length == 0)
				{
					page = null;
					continue;
				}

				var colon = line.IndexOf(':');
				if (colon < 0)
				{
					if (page == null)
					{
						page = new AtlasPage { name = line.Trim() };
						textureLoader.Load(page, Path.Combine(dir, page.name));
					}
					else
					{
						region = new AtlasRegion { page = page, name = line.Trim(), index = -1 };
						_regions.Add(region);
					}
					continue;
				}

				var key = line.Substring(0, colon).Trim();
				var values = line.Substring(colon + 1).Split(',').Select(s => s.Trim()).ToArray();
				if (region == null || region.page != page)
					continue;

				switch (key)
				{
					case "rotate":
						region.rotate = values[0] == "true";
						break;
					case "xy":
						region.x = Int(values[0]);
						region.y = Int(values[1]);
						break;
					case "size":
						region.width = Int(values[0]);
						region.height = Int(values[1]);
						break;
					case "orig":
						region.originalWidth = Int(values[0]);
						region.originalHeight = Int(values[1]);
						break;
					case "offset":
						region.offsetX = Int(values[0]);
						region.offsetY = Int(values[1]);
						break;
					case "index":
						region.index = Int(values[0]);
						break;
				}
			}

			// The loader has set each page's size by now, so the UVs can be worked out.
			foreach (var r in _regions)
			{
				if (r.originalWidth == 0)
				{
					r.originalWidth = r.width;
					r.originalHeight = r.height;
				}

				var pageWidth = r.rotate ? r.height : r.width;
				var pageHeight = r.rotate ? r.width : r.height;
				r.u = (float)r.x / r.page.width;
				r.v = (float)r.y / r.page.height;
				r.u2 = (float)(r.x + pageWidth) / r.page.width;
				r.v2 = (float)(r.y + pageHeight) / r.page.height;
			}
		}

		private static int Int(string text)
		{
			return int.Parse(text, CultureInfo.InvariantCulture);
		}

		public AtlasRegion FindRegion(string name)
		{
			return _regions.FirstOrDefault(r => r.name == name);
		}
	}
}
