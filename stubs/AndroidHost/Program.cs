// Stand-in for the Android host: it does the system's part for the app and no more. It creates
// the launch activity, GameActivity, and calls its lifecycle in Android's order (the game's view
// takes the mouse as the finger, see Android/Views/TouchScreen.cs): OnCreate, then, while the
// game runs, OnResume when it starts running (MonoGame's Game.Activated), OnPause when its window
// loses focus and OnResume when it gets it back, and OnPause when the window closes. MonoGame's
// desktop Game.Run blocks until the window closes, so OnCreate returns only then.
using Android.App;
using BranoniaGame;
using Microsoft.Xna.Framework;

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
            activity.ContentChanged += () =>
            {
                var game = Game.Running;
                game.Activated += (sender, e) => activity.PerformResume();
                game.Deactivated += (sender, e) => activity.PerformPause();
                game.Exiting += (sender, e) =>
                {
                    if (game.IsActive)
                        activity.PerformPause();
                };
            };
            activity.PerformCreate(null);
        }
    }
}
