// Part of the Android stand-in: a uri, here a file path or a link.
namespace Android.Net
{
	public class Uri
	{
		private readonly string _text;

		private Uri(string text)
		{
			_text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		internal string FilePath
		{
			get { return _text.StartsWith("file://") ? _text.Substring("file://".Length) : _text; }
		}

		public override string ToString()
		{
			return _text;
		}
	}
}
