// Part of the Android stand-in: the installed app's package information on the stand-in device.
namespace Android.Content.PM
{
	public enum PackageInfoFlags
	{
	}

	public class ApplicationInfo
	{
		/// <summary>
		/// data/data/(package) on the device.
		/// </summary>
		public string DataDir { get; internal set; }
	}

	public class PackageInfo
	{
		public int VersionCode { get; internal set; }

		public ApplicationInfo ApplicationInfo { get; internal set; }
	}

	public class PackageManager
	{
		/// <summary>
		/// Only this app is installed; any other name is not found.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != Manifest.PackageName)
				throw new NameNotFoundException(packageName);

			return new PackageInfo
			{
				VersionCode = Manifest.VersionCode,
				ApplicationInfo = new ApplicationInfo { DataDir = Device.Directory("data", "data", packageName) },
			};
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name)
				: base(name)
			{
			}
		}
	}
}
