// Part of the Android stand-in: the app's package name and version code, read from the
// AndroidManifest.xml that the app's build places beside it.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android
{
	internal static class Manifest
	{
		private static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

		private static readonly Lazy<XElement> Root = new Lazy<XElement>(() => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root);

		public static string PackageName
		{
			get { return (string)Root.Value.Attribute("package"); }
		}

		public static int VersionCode
		{
			get { return (int)Root.Value.Attribute(AndroidNamespace + "versionCode"); }
		}
	}
}
