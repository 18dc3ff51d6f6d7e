using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Events;
using BranoniaGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SampleContent;
using Xunit;

namespace Branonia.Tests
{
	/// <summary>
	/// One run of the host on the sample content, with a scene timer that logs and a GUI timer
	/// that opens a link and exits after four seconds. A hand, read once an update, plays the
	/// user: it presses the sample's button on the third update and lifts on the fourth; on the
	/// eighth it resets the graphics device and takes the focus from the window, and half a second
	/// later gives it back; after the next tick it leaves the game idle past 600 s, then touches
	/// it again. The wake lock's state is noted at each step.
	/// </summary>
	public class HostRun
	{
		public readonly GameActivity Activity = new GameActivity();

		public readonly List<string> Log = new List<string>();

		public bool SplashGoneAfterFirstFrame;

		public bool SplashVisibleAfterReset = true;

		public int TicksAtPause = -1;

		public int TicksAtResume = -1;

		public readonly List<bool> WakeLockHeld = new List<bool>();

		private int _updates;

		private int _idleAt;

		private Stopwatch _paused;

		public HostRun()
		{
			Play.Reset();
			var package = Sample.Build();
			var menu = package.FindSceneByName("sc_menu");
			menu.Gui = package.AddGuiScene("gui");
			Add(menu.Gui.Layers[0], "exit", 4, "game.OpenUrl('https://example.org/');", "game.Exit();");
			Add(menu.Layers[0], "clock", 0.2f, "log.Message('tick');");
			var folder = Path.Combine(Play.Device, "sample");
			Sample.Write(package, folder);
			Sample.Import(folder, Play.Expansion);

			EventHandler<Branonia.Framework.Utilities.MessageEventArgs> collect = (sender, e) => Log.Add(e.Value);
			Branonia.Framework.Utilities.Log.Instance.MessageHandler += collect;
			Android.Views.TouchScreen.Mouse = Hand;
			try
			{
				Gpu.OnThread(() => AndroidHost.Program.Run(Activity));
			}
			finally
			{
				Branonia.Framework.Utilities.Log.Instance.MessageHandler -= collect;
				Android.Views.TouchScreen.Mouse = Mouse.GetState;
			}
		}

		public int Ticks
		{
			get { return Log.Count(line => line == "tick"); }
		}

		private bool Held
		{
			get { return ((Android.OS.PowerManager)Activity.GetSystemService(Android.Content.Context.PowerService)).WakeLocks.Single().IsHeld; }
		}

		private MouseState Hand()
		{
			var game = (BranoniaGame.BranoniaGame)Game.Running;
			var press = false;
			if (++_updates == 3)
			{
				SplashGoneAfterFirstFrame = ((Android.Views.ViewGroup)Activity.ContentView).Children[1].Visibility == Android.Views.ViewStates.Gone;
				WakeLockHeld.Add(Held);
				press = true;
			}
			else if (_updates == 8)
			{
				game.GraphicsDevice.Reset();
				SplashVisibleAfterReset = Activity.IsSplashVisible();
				Focus(game, false);
				WakeLockHeld.Add(Held);
				TicksAtPause = Ticks;
				_paused = Stopwatch.StartNew();
			}
			else if (TicksAtResume < 0 && _paused != null && _paused.ElapsedMilliseconds > 500)
			{
				TicksAtResume = Ticks;
				Focus(game, true);
				WakeLockHeld.Add(Held);
			}
			else if (_idleAt == 0 && TicksAtResume >= 0 && Ticks > TicksAtResume)
			{
				game.NoActionTime = 601;
				_idleAt = _updates;
			}
			else if (_idleAt > 0 && _updates == _idleAt + 1)
			{
				WakeLockHeld.Add(Held);
				press = true;
			}
			else if (_idleAt > 0 && _updates == _idleAt + 2)
			{
				WakeLockHeld.Add(Held);
			}
			// The sample's button lies at (420, 364) in the 800 by 480 window.
			return new MouseState(420, 364, 0, press ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
		}

		/// <summary>
		/// What SDL's focus events set in MonoGame: its platform's IsActive.
		/// </summary>
		private static void Focus(Game game, bool active)
		{
			var platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
			platform.GetType().GetProperty("IsActive").SetValue(platform, active);
		}

		private static void Add(Layer layer, string name, float interval, params string[] script)
		{
			var timer = new Timer(layer, name) { Interval = interval };
			timer.Time = Sample.Script(new Event(), script);
			layer.AddObject(timer);
			timer.Enabled = true;
		}
	}

	[Collection("Host")]
	public class HostTests : IClassFixture<HostRun>
	{
		private readonly HostRun _run;

		public HostTests(HostRun run)
		{
			_run = run;
		}

		[Fact]
		public void HostStartsTheGameOnTheExpansionFileAndHidesTheSplash()
		{
			Assert.Contains("sc_menu loaded", _run.Log);
			Assert.True(_run.SplashGoneAfterFirstFrame);
		}

		[Fact]
		public void AFingerOnTheTouchScreenRunsTheButtonsUpScript()
		{
			Assert.Contains("button up", _run.Log);
		}

		[Fact]
		public void OpenUrlStartsAViewIntentAndExitMovesTheTaskBack()
		{
			var intent = Assert.Single(_run.Activity.StartedActivities);
			Assert.Equal(Android.Content.Intent.ActionView, intent.Action);
			Assert.Equal("https://example.org/", intent.Data.ToString());
			Assert.True(_run.Activity.IsTaskInBack);
		}

		[Fact]
		public void LosingFocusPausesTheSceneAndRegainingItResumesIt()
		{
			Assert.InRange(_run.TicksAtPause, 1, int.MaxValue);
			Assert.Equal(_run.TicksAtPause, _run.TicksAtResume);
			Assert.InRange(_run.Ticks, _run.TicksAtResume + 1, int.MaxValue);
			Assert.Equal(new[] { true, false, true }, _run.WakeLockHeld.Take(3));
		}

		[Fact]
		public void IdlePast600SecondsReleasesTheWakeLockAndATouchTakesItAgain()
		{
			Assert.Equal(new[] { false, true }, _run.WakeLockHeld.Skip(3));
		}

		[Fact]
		public void DeviceResetReloadsTheSceneBehindTheSplash()
		{
			Assert.False(_run.SplashVisibleAfterReset);
		}
	}
}
