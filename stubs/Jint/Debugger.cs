// Stand-in for the old Jint debugger types that the Script part's BranoniaScript names in its step log
// handler, which nothing attaches.
namespace Jint.Debugger
{
	public class DebugInformation
	{
		public DebugStatement CurrentStatement;
	}

	public class DebugStatement
	{
		public DebugSource Source;
	}

	public class DebugSource
	{
		public string Code;
	}
}

// Stand-in for the old Jint program type that the Script part's BranoniaProgram holds in a field nothing
// reads.
namespace Jint.Expressions
{
	public class Program
	{
	}
}
