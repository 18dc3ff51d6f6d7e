// Part of the Java stand-in: the base of the exceptions that Android's calls throw.
namespace Java.Lang
{
	public class Exception : System.Exception
	{
		public Exception(string message)
			: base(message)
		{
		}

		public void PrintStackTrace()
		{
			System.Console.Error.WriteLine(this);
		}
	}
}
