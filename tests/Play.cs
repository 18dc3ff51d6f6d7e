using System;
using System.Collections.Generic;
using System.IO;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.Resources.MG.Android;
using Branonia.Framework.SoundAdapter.Android;
using Branonia.Framework.Resources;
using Framework.Utilities.Billing.Android;
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Tests
{
	/// <summary>
	/// Plays packages built in code the way the game does: the package, its lazily loaded scenes
	/// and their files lie in the expansion file on the test device, and a BranoniaPlayer loads
	/// them through the expansion-file provider. Log lines are collected.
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

		public static readonly string Expansion = Path.Combine(Device, "storage", "Android", "obb", "com.branonia.game", "main.1.com.branonia.game.obb");

		/// <summary>
		/// Makes the device and the log fresh.
		/// </summary>
		public static void Reset()
		{
			if (Directory.Exists(Device))
				Directory.Delete(Device, true);
			BillingConfigurator.CacheFolder = Path.Combine(Device, "billing");
			Directory.CreateDirectory(BillingConfigurator.CacheFolder);
			Log.Clear();
			BranoniaContext.Platform = new EditorPlatform();
		}

		public static DataPackage Package()
		{
			Reset();
			return new DataPackage();
		}

		/// <summary>
		/// Writes package.pkg, each lazy scene as its .moonscene (left empty in the package) and the
		/// extra files into a folder, imports it into the device's expansion file, and loads it
		/// through the expansion-file provider into a new player.
		/// </summary>
		public static BranoniaPlayer Start(GraphicsDevice device, DataPackage package, GameScene[] lazyScenes = null, Action<string> files = null)
		{
			var folder = Path.Combine(Device, "bundle-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			foreach (var scene in lazyScenes ?? new GameScene[0])
			{
				Write(Path.Combine(folder, scene.Name + ".moonscene"), scene);
				scene.Layers = new List<Layer>();
			}
			Write(Path.Combine(folder, "package.pkg"), package);
			if (files != null)
				files(folder);

			if (File.Exists(Expansion))
				File.Delete(Expansion);
			ResourcesFacade.Instance.Factory.CreateImporter("", "", "").Import(Platform.Android, folder, Expansion);
			AndroidResourceBundle.Provider = new BranoniaGame.ObbRandomAccessResourceProvider(AndroidResourceBundle.Context);
			var player = new BranoniaPlayer(RenderingFacade.Instance.Factory.CreateDriver(new MonoGameNativeWindow(device)), "Content");
			player.Load();
			return player;
		}

		private static void Write(string path, object value)
		{
			using (var stream = File.Create(path))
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

		public static BasicScene Scene(BranoniaPlayer player)
		{
			return player.Context.SceneManager.Scene;
		}

		public static void Touch(BranoniaPlayer player, float x, float y, MotionType state)
		{
			player.Motion(new PointerMotionState { X = x, Y = y, State = state });
			Frames(player, 1);
		}
	}
}
