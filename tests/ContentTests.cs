/*
 * Runs the engine player on the sample package against a GPU device and checks the results. It
 * covers pixels of a sprite and a bitmap-font title, a Spine skeleton posed by its clip, sounds
 * and music driven through the script facade, and an expansion file written by the importer and
 * read back through the OBB provider. Each test starts with Play.Reset and a fresh Sample.Build
 * package, changes the package before starting the player, and advances it with Play.Frames before
 * asserting.
 */
using System;
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Sound;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Resources;
using SampleContent;
using Xunit;
using Color = Microsoft.Xna.Framework.Color;

namespace Branonia.Tests
{
	/// <summary>
	/// Reading textures, sounds and files from the expansion file, on the sample
	/// content (blank white art, a silent sound).
	/// </summary>
	public class ContentTests
	{
		/// <summary>
		/// Extra files are written after the sample ones, so a test's file with the same name takes
		/// their place.
		/// </summary>
		private static BranoniaPlayer Start(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, DataPackage package, Action<string> files = null)
		{
			return Play.Start(device, package, null, folder =>
			{
				Sample.Write(package, folder);
				if (files != null)
					files(folder);
			});
		}

		[Fact]
		public void SpriteAndBitmapFontTextAreDrawn()
		{
			Play.Reset();
			var package = Sample.Build();

			Gpu.Run(device =>
			{
				var player = Start(device, package);
				Play.Frames(player, 5);
				// The 1024 by 768 scene fills the 256 by 192 target: a pixel is four scene units.
				var pixels = Gpu.Draw(device, () => player.Draw(0, 256, 192), 256, 192);

				// White comes back a step or two darker: the colours are premultiplied by a shift.
				Assert.InRange(Gpu.At(pixels, 136, 45, 256).R, 250, 255);
				Assert.InRange(Gpu.At(pixels, 136, 145, 256).R, 250, 255);
				// The centred title's first and last glyphs, and the gaps beside the line.
				Assert.InRange(Gpu.At(pixels, 103, 79, 256).R, 250, 255);
				Assert.InRange(Gpu.At(pixels, 152, 79, 256).R, 250, 255);
				Assert.Equal(0, Gpu.At(pixels, 95, 79, 256).R);
				Assert.Equal(0, Gpu.At(pixels, 160, 79, 256).R);
				// Row 90 is 11 pixels, or 44 scene units, below the glyph row, and checks that the
				// text stops under the line.
				Assert.Equal(0, Gpu.At(pixels, 103, 90, 256).R);

				// Emptied, the text draws nothing and has no bounds.
				var title = (TextItem)Play.Scene(player).FindObjectByName("title");
				player.Context.SceneManager.Package.ScriptFacade.ScriptText.SetText("title", "");
				Play.Frames(player, 2);
				pixels = Gpu.Draw(device, () => player.Draw(0, 256, 192), 256, 192);
				Assert.Equal(0, Gpu.At(pixels, 103, 79, 256).R);
				Assert.False(title.GetBounds().IsValid());
			});
		}

		/// <summary>
		/// One 64 by 64 page with two unrotated regions: body, 32 by 32 at the origin, and hand, 16
		/// by 16 at x 32.
		/// </summary>
		private const string Atlas = "hero.png\nsize: 64,64\nformat: RGBA8888\nfilter: Linear,Linear\nrepeat: none\nbody\n  rotate: false\n  xy: 0, 0\n  size: 32, 32\n  orig: 32, 32\n  offset: 0, 0\n  index: -1\nhand\n  rotate: false\n  xy: 32, 0\n  size: 16, 16\n  orig: 16, 16\n  offset: 0, 0\n  index: -1\n";

		/// <summary>
		/// Root is at the origin, and arm is a child of root, 50 along x and 50 long. The body slot
		/// sits on root and the hand slot on arm, with its attachment 50 further along the bone.
		/// The wave clip turns arm from 0 to 90 degrees over one second.
		/// </summary>
		private const string Json = @"{""bones"": [{""name"": ""root""}, {""name"": ""arm"", ""parent"": ""root"", ""length"": 50, ""x"": 50}],
			""slots"": [{""name"": ""body"", ""bone"": ""root"", ""attachment"": ""body""}, {""name"": ""hand"", ""bone"": ""arm"", ""attachment"": ""hand""}],
			""skins"": {""default"": {""body"": {""body"": {""width"": 32, ""height"": 32}}, ""hand"": {""hand"": {""x"": 50, ""width"": 16, ""height"": 16}}}},
			""animations"": {""wave"": {""bones"": {""arm"": {""rotate"": [{""time"": 0, ""angle"": 0}, {""time"": 1, ""angle"": 90}]}}}}}";

		[Fact]
		public void SkeletonIsPosedByItsClip()
		{
			Play.Reset();
			var package = Sample.Build();
			// The atlas page is an image sub-resource named hero, drawn from the blank sample art.
			var hero = new ResourceSkeletonAnimation("hero") { ResourceFile = "hero" };
			hero.SubResources.Add(new ResourceImage("hero", 64, 64) { ResourceFile = "blank" });
			package.Resources.Resources.Add(hero);
			var layer = package.FindSceneByName("sc_menu").Layers[0];
			var skeleton = new Skeleton(layer, "hero") { SkeletonResource = hero };
			// The centres asserted below are in skeleton space, so this position does not enter
			// them.
			skeleton.Transform.Position = new Vector(200, -400);
			layer.AddObject(skeleton);

			Gpu.Run(device =>
			{
				var player = Start(device, package, folder =>
				{
					Directory.CreateDirectory(Path.Combine(folder, "hero"));
					File.WriteAllText(Path.Combine(folder, "hero", "hero.atlas"), Atlas);
					File.WriteAllText(Path.Combine(folder, "hero", "hero.json"), Json);
				});
				Play.Frames(player, 5);
				var posed = (Skeleton)Play.Scene(player).FindObjectByName("hero");
				// Unposed, the hand is at 50 + 50 = 100 along x, on the axis.
				Assert.Equal(100, Centre(posed, 1).X, 0);
				Assert.Equal(0, Centre(posed, 1).Y, 0);

				// Half of the one-second clip, so the arm's rotation lies halfway between its
				// keys, at 45 degrees.
				player.Context.SceneManager.Package.ScriptFacade.SkeletalAnimation.SetTime("hero", "wave", 0.5f);
				Play.Frames(player, 1);

				// The arm bone has turned 45 degrees: the hand lies 50 along it from (50, 0).
				var hand = Centre(posed, 1);
				// 50 + 50·cos 45° ≈ 85.36 and 50·sin 45° ≈ 35.36, checked to two decimals.
				Assert.Equal(50 + 50 * Math.Cos(Math.PI / 4), hand.X, 2);
				Assert.Equal(50 * Math.Sin(Math.PI / 4), hand.Y, 2);
				// The body slot hangs on root, which the clip never moves.
				Assert.Equal(0, Centre(posed, 0).X, 2);
				Assert.Equal(0, Centre(posed, 0).Y, 2);
			});
		}

		/// <summary>
		/// Mean of the corners of the slot's batch item: the sum starts at Vector.Empty and is
		/// scaled by 0.25, so the item must have exactly four vertices.
		/// </summary>
		private static Vector Centre(Skeleton skeleton, int slot)
		{
			var vertices = skeleton.BatchItems[slot].Vertices;
			return vertices.Aggregate(Vector.Empty, (sum, v) => sum + v.Position) * 0.25f;
		}

		[Fact]
		public void SoundsAndMusicArePlayedByScripts()
		{
			Play.Reset();
			var package = Sample.Build();
			var menu = package.FindSceneByName("sc_menu");
			var click = package.FindResourceByPath<ResourceSoundEffect>("click");
			var button = menu.FindObjectByName("button");
			button.Components.Add(new SoundComponent("beep") { SoundEffect = click, Object = button });
			// Two tracks, each read from a file of its own name and each registered as a music
			// component on the menu.
			var themes = new[] { "theme", "other" }.Select(name => new ResourceSoundTrack(name) { ResourceFile = name }).ToArray();
			package.Resources.Resources.AddRange(themes);
			foreach (var theme in themes)
				menu.Components.Add(new MusicComponent { Name = theme.Name, SoundTrack = theme, Object = menu });
			// On load, the script plays the beep looping on the button and the theme with 0 as its
			// second argument.
			menu.Loaded = Sample.Script(new Event(), "sound.Play('button', 'beep', true);", "music.Play('theme', 0);");

			Gpu.Run(device =>
			{
				var player = Start(device, package);
				Play.Frames(player, 10);
				var scenes = player.Context.SceneManager;
				var beep = (SoundEffectInstance)((SoundComponent)Play.Scene(player).FindObjectByName("button").Components.First(c => c.Name == "beep")).GetSoundEffectInstance();
				Assert.False(beep.IsStopped);
				Assert.True(beep.IsLooped);
				// Assert.Same compares references, so these checks rely on LoadSoundTrack giving
				// back one object per name.
				Assert.Same(scenes.Content.LoadSoundTrack("theme"), scenes.Track);

				scenes.Package.ScriptFacade.Sound.Stop("button", 0);
				// With 0.2 instead of 0, the new track first waits as NextTrack; five frames later
				// it has become Track and the old one is stopped.
				scenes.Package.ScriptFacade.Music.Play("other", 0.2f);
				Play.Frames(player, 2);
				Assert.True(beep.IsStopped);
				Assert.Same(scenes.Content.LoadSoundTrack("other"), scenes.NextTrack);
				Play.Frames(player, 5);
				Assert.Same(scenes.Content.LoadSoundTrack("other"), scenes.Track);
				Assert.Null(scenes.NextTrack);
				// The faded-out track was stopped.
				Assert.True(Stopped(scenes.Content.LoadSoundTrack("theme")));
				Assert.False(Stopped(scenes.Track));

				// A paused track resumes where it is; it is not queued to play again.
				scenes.Package.SoundPlayer.Pause();
				scenes.Package.SoundPlayer.Resume();
				Assert.Null(scenes.NextTrack);
				Assert.False(Stopped(scenes.Track));

				// A stopped track plays again when asked for.
				scenes.Package.ScriptFacade.Music.Stop(0);
				scenes.Package.ScriptFacade.Music.Play("other", 0);
				Assert.Same(scenes.Content.LoadSoundTrack("other"), scenes.NextTrack);
			});
		}

		/// <summary>
		/// Whether the Android track under the engine's track is stopped.
		/// </summary>
		private static bool Stopped(SoundTrack track)
		{
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// Finds by reflection the one non-public instance field of SoundTrack that holds an
			// AndroidSoundTrack, then reads that track's private _instance and its IsStopped.
			// Single throws if there is no such field or more than one.
			var android = typeof(SoundTrack).GetFields(flags).Select(f => f.GetValue(track)).OfType<Branonia.Framework.SoundAdapter.Android.AndroidSoundTrack>().Single();
			return ((Branonia.Framework.SoundAdapter.Android.AndroidSoundEffectInstance)typeof(Branonia.Framework.SoundAdapter.Android.AndroidSoundTrack).GetField("_instance", flags).GetValue(android)).IsStopped;
		}

		[Fact]
		public void ExpansionFileFromTheImporterIsReadEntryByEntry()
		{
			Play.Reset();
			// Builds a content folder holding a package file, a JSON file in a subfolder, and the
			// silent mp3 as click.
			var folder = Path.Combine(Play.Device, "content");
			Directory.CreateDirectory(Path.Combine(folder, "hero"));
			File.WriteAllText(Path.Combine(folder, "package.pkg"), "package");
			File.WriteAllText(Path.Combine(folder, "hero", "hero.json"), "{}");
			File.Copy(SoundTests.Silence, Path.Combine(folder, "click.mp3"));
			// All three paths are the device folder, and the MonoGame factory hands only the first
			// two to its importer.
			var importer = ResourcesFacade.Instance.Factory.CreateImporter(Play.Device, Play.Device, Play.Device);

			// An iOS import is refused, and no OBB exists before the Android import; the alarm
			// receiver is then run with a null intent.
			Assert.Throws<NotSupportedException>(() => importer.Import(Platform.iOS, "content", Play.Expansion));
			Assert.False(new BranoniaGame.ObbRandomAccessResourceProvider(new Android.Content.Context()).ExistsObb());
			new BranoniaGame.AlarmReceiver().OnReceive(new Android.Content.Context(), null);
			importer.Import("content", Play.Expansion);

			var provider = new BranoniaGame.ObbRandomAccessResourceProvider(new Android.Content.Context());
			Assert.True(provider.ExistsObb());
			using (var reader = new StreamReader(provider.OpenResource("raw", "package.pkg")))
				Assert.Equal("package", reader.ReadToEnd());
			// Entries in subfolders are named with a backslash separator.
			using (var reader = new StreamReader(provider.OpenResource("raw", "hero\\hero.json")))
				Assert.Equal("{}", reader.ReadToEnd());
			// A missing entry gives null rather than an exception.
			Assert.Null(provider.OpenResource("raw", "missing.moonscene"));

			// Caching copies the entry's bytes to the mount path; a missing name writes no file
			// and does not throw.
			provider.CacheResource("mp3", "click");
			provider.CacheResource("mp3", "missing");
			Assert.Equal(File.ReadAllBytes(SoundTests.Silence), File.ReadAllBytes(Path.Combine(provider.GetMountPath(), "click.mp3")));
			Assert.False(File.Exists(Path.Combine(provider.GetMountPath(), "missing.mp3")));
		}
	}
}
