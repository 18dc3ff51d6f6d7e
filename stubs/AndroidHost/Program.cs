// Stand-in for the Android host: it does the system's part for the app and no more. It creates
// the launch activity, GameActivity, and calls its lifecycle in Android's order (the game's view
// takes the mouse as the finger, see Android/Views/TouchScreen.cs). MonoGame's desktop Game.Run
// blocks until the window closes, so OnCreate returns, and OnResume and OnPause follow, only then.
using Android.App;
using BranoniaGame;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main()
        {
            Run(new GameActivity());
        }

        public static void Run(Activity activity)
        {
            activity.PerformCreate(null);
            activity.PerformResume();
            activity.PerformPause();
        }
    }
}
