// Part of the Java stand-in: a path on the stand-in device.
namespace Java.IO
{
	public class File
	{
		public File(string path)
		{
			AbsolutePath = System.IO.Path.GetFullPath(path);
		}

		public string AbsolutePath { get; private set; }
	}
}
