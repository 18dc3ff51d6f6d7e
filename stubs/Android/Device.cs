// Part of the Android stand-in: the device the app runs on is a folder on this machine, given by
// the ANDROID_DEVICE environment variable (default: android-device in the temp folder). It holds
// the app's data dir, the external storage (where the expansion file lies), the external cache
// dir and the app's assets.
using System;
using System.IO;

namespace Android
{
	internal static class Device
	{
		public static string Folder
		{
			get { return Environment.GetEnvironmentVariable("ANDROID_DEVICE") ?? Path.Combine(Path.GetTempPath(), "android-device"); }
		}

		public static string Directory(params string[] parts)
		{
			var path = Path.Combine(Folder, Path.Combine(parts));
			System.IO.Directory.CreateDirectory(path);
			return path;
		}
	}
}
