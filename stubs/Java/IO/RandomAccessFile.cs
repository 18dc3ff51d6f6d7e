// Part of the Java stand-in: a file read at any position.
using System.IO;

namespace Java.IO
{
	public class RandomAccessFile
	{
		private readonly FileStream _stream;

		/// <summary>
		/// Mode "r" opens for reading; any other mode also allows writing.
		/// </summary>
		public RandomAccessFile(string path, string mode)
		{
			_stream = mode == "r" ? System.IO.File.OpenRead(path) : System.IO.File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
		}

		/// <summary>
		/// Reads up to count bytes; -1 at the end of the file.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			var read = _stream.Read(buffer, offset, count);
			return read == 0 && count > 0 ? -1 : read;
		}

		public void Seek(long position)
		{
			_stream.Position = position;
		}
	}
}
