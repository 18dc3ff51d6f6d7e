// Stand-in for MonoGame's Android-only members: the activity a MonoGame game runs in, and
// Game.Activity, which holds it (a C# 14 static extension property on Game); and Game.Running, the
// game that runs, which MonoGame keeps internal on the desktop.
using Android.App;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Activity
	{
	}

	public static class GameActivityExtension
	{
		private static AndroidGameActivity _activity;

		extension(Game)
		{
			public static AndroidGameActivity Activity
			{
				get { return _activity; }
				set { _activity = value; }
			}

			public static Game Running
			{
				get { return (Game)typeof(Game).GetProperty("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null); }
			}
		}
	}
}
