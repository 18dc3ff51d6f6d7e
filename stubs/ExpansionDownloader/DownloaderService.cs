// Stand-in for the expansion-file downloader library. Its service is a client of the store's
// licence server, which is not rebuilt: when the expansion file is on the device no download is
// needed, otherwise the licence server refuses and nothing is downloaded.
using System;
using Android.Content;

namespace ExpansionDownloader.Service
{
	public enum DownloadServiceRequirement
	{
		NoDownloadRequired,
		LicenseRefused,
	}

	public abstract class DownloaderService
	{
		public static DownloadServiceRequirement StartDownloadServiceIfRequired(Context context, Intent intent, Type serviceType)
		{
			if (!typeof(DownloaderService).IsAssignableFrom(serviceType))
				throw new ArgumentException("Not a download service: " + serviceType, nameof(serviceType));

			var packageName = context.PackageName;
			var versionCode = context.PackageManager.GetPackageInfo(packageName, 0).VersionCode;
			var obb = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Android", "obb", packageName, string.Format("main.{0}.{1}.obb", versionCode, packageName));
			if (System.IO.File.Exists(obb))
				return DownloadServiceRequirement.NoDownloadRequired;

			Console.Error.WriteLine("Expansion file " + obb + " is missing and the licence server refuses the download.");
			return DownloadServiceRequirement.LicenseRefused;
		}
	}
}
