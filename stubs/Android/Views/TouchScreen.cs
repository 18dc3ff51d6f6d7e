// Part of the Android stand-in: the touch screen under the game's view, with the mouse as the
// finger. MonoGame's SDL platform adds no touch for the mouse, so on each update of the game,
// before the game reads the touch panel, the left button and the pointer's place in the window go
// to the panel as one finger: Pressed when the button goes down, Moved on each update while it is
// held, Released when it goes up. A press shorter than one update (a tool's click) is caught from
// SDL's button-down event, which MonoGame leaves unread.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.Views
{
	public class TouchScreen : GameComponent
	{
		/// <summary>
		/// Reads the mouse on each update; a test hands in its own hand.
		/// </summary>
		public static Func<MouseState> Mouse = Microsoft.Xna.Framework.Input.Mouse.GetState;

		private static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

		private delegate int EventFilter(IntPtr userdata, IntPtr sdlEvent);

		/// <summary>
		/// Notes SDL_MOUSEBUTTONDOWN (0x401) of the left button (1, at byte 16 of the event).
		/// </summary>
		private static readonly EventFilter Watch = (userdata, sdlEvent) =>
		{
			_pressedSinceUpdate |= Marshal.ReadInt32(sdlEvent) == 0x401 && Marshal.ReadByte(sdlEvent, 16) == 1;
			return 0;
		};

		private static bool _pressedSinceUpdate;

		[DllImport("libSDL2-2.0.so.0")]
		private static extern void SDL_AddEventWatch(EventFilter filter, IntPtr userdata);

		static TouchScreen()
		{
			SDL_AddEventWatch(Watch, IntPtr.Zero);
		}

		private bool _down;

		public TouchScreen(Game game)
			: base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			var mouse = Mouse();
			var down = mouse.LeftButton == ButtonState.Pressed || _pressedSinceUpdate;
			_pressedSinceUpdate = false;
			if (down || _down)
				AddEvent.Invoke(null, new object[] { 0, down ? (_down ? TouchLocationState.Moved : TouchLocationState.Pressed) : TouchLocationState.Released, new Vector2(mouse.X, mouse.Y) });
			_down = down;
		}
	}
}
