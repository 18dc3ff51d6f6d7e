// Part of the Android stand-in: the app's context on the stand-in device (see Android/Device.cs).
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
	public class Context
	{
		public const string PowerService = "power";

		public AssetManager Assets
		{
			get { return new AssetManager(); }
		}

		public PackageManager PackageManager
		{
			get { return new PackageManager(); }
		}

		public string PackageName
		{
			get { return Manifest.PackageName; }
		}

		public Java.IO.File ExternalCacheDir
		{
			get { return new Java.IO.File(Device.Directory("storage", "Android", "data", PackageName, "cache")); }
		}

		private readonly Android.OS.PowerManager _powerManager = new Android.OS.PowerManager();

		/// <summary>
		/// The only system service on the stand-in device is the power manager.
		/// </summary>
		public object GetSystemService(string name)
		{
			return name == PowerService ? _powerManager : null;
		}
	}
}
