using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Events;
using BranoniaGame;
using SampleContent;
using Xunit;

namespace Branonia.Tests
{
	/// <summary>
	/// One run of the host on the sample content, with a scene timer that logs and a GUI timer
	/// that opens a link and exits. The first tick resets the graphics device, then pauses the
	/// activity, as Android does when the app leaves the screen.
	/// </summary>
	public class HostRun
	{
		public readonly GameActivity Activity = new GameActivity();

		public readonly List<string> Log = new List<string>();

		public bool SplashVisibleAfterReset = true;

		public HostRun()
		{
			Play.Reset();
			var package = Sample.Build();
			var menu = package.FindSceneByName("sc_menu");
			menu.Gui = package.AddGuiScene("gui");
			Add(menu.Gui.Layers[0], "exit", 1, "game.OpenUrl('https://example.org/');", "game.Exit();");
			Add(menu.Layers[0], "clock", 0.2f, "log.Message('tick');");
			var folder = Path.Combine(Play.Device, "sample");
			Sample.Write(package, folder);
			Sample.Import(folder, Play.Expansion);

			EventHandler<Branonia.Framework.Utilities.MessageEventArgs> pauseOnTick = (sender, e) =>
			{
				Log.Add(e.Value);
				if (e.Value == "tick" && Log.Count(line => line == "tick") == 1)
				{
					Branonia.Framework.Rendering.MG.ServiceContainer.Default.GetService<Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService>().GraphicsDevice.Reset();
					SplashVisibleAfterReset = Activity.IsSplashVisible();
					Activity.PerformPause();
				}
			};
			Branonia.Framework.Utilities.Log.Instance.MessageHandler += pauseOnTick;
			try
			{
				Gpu.OnThread(() => AndroidHost.Program.Run(Activity));
			}
			finally
			{
				Branonia.Framework.Utilities.Log.Instance.MessageHandler -= pauseOnTick;
			}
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
			Assert.Single(_run.Log, line => line == "tick");
		}

		[Fact]
		public void DeviceResetReloadsTheSceneBehindTheSplash()
		{
			Assert.False(_run.SplashVisibleAfterReset);
			Assert.Single(_run.Log, line => line == "tick");
		}
	}
}
