using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Branonia.Framework.Engine.Serilization;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.Resources.MG.Android;
using Branonia.Framework.Script;
using Branonia.Framework.SoundAdapter.Android;
using Branonia.Framework.Utilities;
using Framework.Utilities.Billing.Android;
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Tests
{
	/// <summary>
	/// Plays packages built in code the way the game does: the package and its lazily loaded
	/// scenes lie in a zip bundle that stands as the resource provider, and a BranoniaPlayer loads
	/// them on the test device. Log lines are collected.
	/// </summary>
	internal static class Play
	{
		public static readonly List<string> Log = new List<string>();

		public static readonly string Device = Path.Combine(Path.GetTempPath(), "branonia-tests-device");

		static Play()
		{
			Environment.SetEnvironmentVariable("ANDROID_DEVICE", Device);
			BillingConfigurator.CacheFolder = Path.Combine(Device, "billing");
			Directory.CreateDirectory(BillingConfigurator.CacheFolder);
			AndroidResourceBundle.Context = BranoniaContext.Context = AndroidSoundEffectInstance.Context = new Android.Content.Context();
			Branonia.Framework.Utilities.Log.Instance.AnyLogHandler += (sender, e) => Log.Add(e.Value);
		}

		/// <summary>
		/// A new package, with the device and the log made fresh.
		/// </summary>
		public static DataPackage Package()
		{
			if (Directory.Exists(Device))
				Directory.Delete(Device, true);
			Directory.CreateDirectory(BillingConfigurator.CacheFolder);
			Log.Clear();
			BranoniaContext.Platform = new EditorPlatform();
			return new DataPackage();
		}

		/// <summary>
		/// Adds one script command a line to the event.
		/// </summary>
		public static T Script<T>(T value, params string[] lines) where T : Event
		{
			foreach (var line in lines)
				value.Script.Commands.Add(new ScriptCommand { ScriptText = line });
			return value;
		}

		/// <summary>
		/// Writes package.pkg, each lazy scene as its .moonscene (left empty in the package) and the
		/// extra files into the bundle, then loads it into a new player.
		/// </summary>
		public static BranoniaPlayer Start(GraphicsDevice device, DataPackage package, GameScene[] lazyScenes = null, Dictionary<string, byte[]> files = null)
		{
			var zip = Path.Combine(Device, "bundle-" + Guid.NewGuid() + ".zip");
			using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			{
				foreach (var scene in lazyScenes ?? new GameScene[0])
				{
					Write(archive, scene.Name + ".moonscene", scene);
					scene.Layers = new List<Layer>();
				}
				Write(archive, "package.pkg", package);
				foreach (var file in files ?? new Dictionary<string, byte[]>())
					using (var stream = archive.CreateEntry(file.Key).Open())
						stream.Write(file.Value, 0, file.Value.Length);
			}

			AndroidResourceBundle.Provider = new AndroidResourceZipBundle(zip);
			var player = new BranoniaPlayer(RenderingFacade.Instance.Factory.CreateDriver(new MonoGameNativeWindow(device)), "Content");
			player.Load();
			return player;
		}

		private static void Write(ZipArchive archive, string name, object value)
		{
			using (var stream = archive.CreateEntry(name).Open())
				BranoniaSerializer.Instance.Serialize(value, stream);
		}

		/// <summary>
		/// Updates the player frames times by step seconds, drawing each frame as the game does.
		/// </summary>
		public static void Frames(BranoniaPlayer player, int frames, float step = 0.05f)
		{
			for (var i = 0; i < frames; i++)
			{
				player.Update(step);
				player.Draw(step, 1024, 768);
			}
		}

		/// <summary>
		/// Runs frames, a little apart in real time, until the condition holds (for at most five
		/// seconds), for work that the engine hands to other threads.
		/// </summary>
		public static void FramesUntil(BranoniaPlayer player, Func<bool> condition)
		{
			for (var i = 0; i < 500 && !condition(); i++)
			{
				Frames(player, 1);
				System.Threading.Thread.Sleep(10);
			}
		}

		public static void Touch(BranoniaPlayer player, float x, float y, MotionType state)
		{
			player.Motion(new PointerMotionState { X = x, Y = y, State = state });
			Frames(player, 1);
		}
	}
}
