using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Events;
using BranoniaGame;
using Microsoft.Xna.Framework.Input;
using SampleContent;
using Xunit;

namespace Branonia.Tests
{
	/// <summary>
	/// One run of the host on the sample content, with a scene timer that logs and a GUI timer
	/// that opens a link and exits. A hand on the touch screen, read once an update, presses the
	/// sample's button on the third update and lifts on the fourth; on the eighth, the graphics
	/// device is reset and the activity paused, as Android does when the app leaves the screen.
	/// </summary>
	public class HostRun
	{
		public readonly GameActivity Activity = new GameActivity();

		public readonly List<string> Log = new List<string>();

		public bool SplashVisibleAfterReset = true;

		public int TicksAtPause = -1;

		private int _updates;

		public HostRun()
		{
			Play.Reset();
			var package = Sample.Build();
			var menu = package.FindSceneByName("sc_menu");
			menu.Gui = package.AddGuiScene("gui");
			Add(menu.Gui.Layers[0], "exit", 3, "game.OpenUrl('https://example.org/');", "game.Exit();");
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

		private MouseState Hand()
		{
			if (++_updates == 8)
			{
				Branonia.Framework.Rendering.MG.ServiceContainer.Default.GetService<Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService>().GraphicsDevice.Reset();
				SplashVisibleAfterReset = Activity.IsSplashVisible();
				Activity.PerformPause();
				TicksAtPause = Ticks;
			}
			// The sample's button lies at (420, 364) in the 800 by 480 window.
			return new MouseState(420, 364, 0, _updates == 3 ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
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
			Assert.False(_run.Activity.IsSplashVisible());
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
		public void PauseStopsTheSceneWhileTheGuiGoesOn()
		{
			Assert.InRange(_run.TicksAtPause, 1, int.MaxValue);
			Assert.Equal(_run.TicksAtPause, _run.Ticks);
		}

		[Fact]
		public void DeviceResetReloadsTheSceneBehindTheSplash()
		{
			Assert.False(_run.SplashVisibleAfterReset);
		}
	}
}
