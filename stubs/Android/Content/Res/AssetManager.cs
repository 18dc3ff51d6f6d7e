// Part of the Android stand-in: the app's assets, the files of the device's assets folder.
using System.IO;

namespace Android.Content.Res
{
	public class AssetManager
	{
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(Device.Directory("assets"), fileName));
		}
	}
}
