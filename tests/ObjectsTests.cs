/*
 * Integration tests for the object model and the player. A package is built in memory through the
 * Play and Sample helpers, and then it is either serialized and inspected, or run on a device
 * inside Gpu.Run. Frames are stepped with Play.Frames and input is injected with Play.Touch.
 * Scripts write lines through log.Message, and most tests assert the exact order of those lines in
 * Play.Log. Sprite and Menu set up the common case: an interactive 100 by 100 sprite on a scene's
 * first layer, and a scene made current. Tests that set static hooks put them back to null in
 * finally.
 */
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Scenes;
using SampleContent;
using Xunit;

namespace Branonia.Tests
{
	public class ObjectsTests
	{
		/// <summary>
		/// A 100 by 100 sprite centred at (x, y) in the scene; the default camera shows the scene
		/// area (0, 0)-(1024, -768) on a 1024 by 768 window.
		/// </summary>
		private static SpriteItem Sprite(Layer layer, string name, float x, float y)
		{
			var sprite = new SpriteItem(layer, name, new ObjectTransform()) { UserInteractions = true };
			sprite.Transform.Position = new Vector(x, y);
			layer.AddObject(sprite);
			return sprite;
		}

		private static GameScene Menu(DataPackage package)
		{
			// Most tests look this scene up by the name sc_menu. Making it current sets the
			// package's starting scene.
			var scene = package.AddGameScene("sc_menu");
			package.CurrentScene = scene;
			return scene;
		}

		[Fact]
		public void PackageRoundTripsThroughTheSerializerAndItsObjectsCloneAndReset()
		{
			var package = Play.Package();
			var scene = Menu(package);
			var sprite = Sprite(scene.Layers[0], "button", 100, -200);
			Sample.Script(sprite.Up, "log.Message('up');");
			package.SetVariable("score", 3);

			var stream = new MemoryStream();
			BranoniaSerializer.Instance.Serialize(package, stream);
			// The package is read back from a copy of the written bytes, so every object below is
			// a new instance built by the deserializer.
			var read = (DataPackage)BranoniaSerializer.Instance.Deserialize(new MemoryStream(stream.ToArray()));

			var readScene = read.FindSceneByName("sc_menu");
			// The current scene comes back as a reference to the deserialized scene object, not as
			// a separate copy.
			Assert.Same(readScene, read.CurrentScene);
			var readSprite = (SpriteItem)readScene.FindObjectByName("button");
			Assert.Equal(new Vector(100, -200), readSprite.Transform.Position);
			Assert.Equal("log.Message('up');", readSprite.Up.Script.Commands.Childs[0].ScriptText);
			// The value is converted to double so the check holds whatever numeric type the
			// variable comes back as.
			Assert.Equal(3d, System.Convert.ToDouble(read.GetVariable("score")));

			var clone = (SpriteItem)readSprite.Clone();
			// A clone gets a fresh Id but keeps the source's transform values.
			Assert.NotEqual(readSprite.Id, clone.Id);
			Assert.Equal(readSprite.Transform.Position, clone.Transform.Position);

			// Removing the selected layer leaves the scene's actual layer one that it still holds.
			var extra = readScene.AddLayer("extra");
			readScene.RemoveLayer(readScene.ActualLayer);
			Assert.Same(extra, readScene.ActualLayer);

			// SaveLocalState records the state that Reset later restores: both the moved position
			// and the hidden flag go back to the saved values.
			readSprite.SaveLocalState();
			readSprite.Transform.Position = new Vector(1, 1);
			readSprite.Visible = false;
			readSprite.Reset();
			Assert.Equal(new Vector(100, -200), readSprite.Transform.Position);
			Assert.True(readSprite.Visible);
		}

		[Fact]
		public void DownThenUpOnAControlRunsItsScriptsAndThoseOfItsParents()
		{
			var package = Play.Package();
			var scene = Menu(package);
			var panel = Sprite(scene.Layers[0], "panel", 512, -384);
			var button = new SpriteItem(scene.Layers[0], "button", new ObjectTransform()) { UserInteractions = true };
			// The button has the panel's x and y, so a single touch at the window centre lands on
			// both of them.
			button.Transform.Position = new Vector(512, -384, -1);
			panel.AddObject(button);
			Sample.Script(button.Down, "log.Message('down ' + senderName);");
			Sample.Script(button.Up, "log.Message('up ' + senderName);");
			Sample.Script(panel.Up, "log.Message('up ' + senderName);");
			var other = Sprite(scene.Layers[0], "other", 100, -100);
			Sample.Script(other.Up, "log.Message('up ' + senderName);");

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				// Window (512, 384) maps to scene (512, -384): the window's y is negated.
				Play.Touch(player, 512, 384, MotionType.Down);
				Play.Touch(player, 512, 384, MotionType.Up);
				// Scene (600, -600) lies outside "other", whose box spans 50 to 150 on x, so no
				// "up other" line is expected.
				Play.Touch(player, 600, 600, MotionType.Up);
				// Stopping a motion kind that no control has an event for passes over them all.
				Scenes(player).Scene.AddControl((SpriteItem)Scenes(player).Scene.FindObjectByName("button"));
				Scenes(player).StopMotion(MotionType.None);
			});

			// The down event runs only the button's script. The up event runs the button's script
			// and then the parent panel's script.
			Assert.Equal(new[] { "down button", "up button", "up panel" }, Play.Log);
		}

		private static SceneManager Scenes(BranoniaPlayer player)
		{
			return player.Context.SceneManager;
		}

		[Fact]
		public void LoadSceneShowsTheSplashAtOnceThenLoadsTheSceneLazily()
		{
			var package = Play.Package();
			var menu = Menu(package);
			// Loading sc_next starts from the menu's Loaded script, so it only begins once the
			// player has run the menu.
			menu.Loaded = Sample.Script(new Event(), "game.LoadScene('sc_next');");
			var next = package.AddGameScene("sc_next");
			Sprite(next.Layers[0], "ball", 512, -384);
			next.Loaded = Sample.Script(new Event(), "log.Message('loaded ' + object.Get('ball').Name);");
			next.Initialized = Sample.Script(new Event(), "log.Message('initialized');");
			next.Splash = package.AddSplashScene("splash");
			next.Splash.Initialized = Sample.Script(new Event(), "log.Message('splash');");
			// The splash's texture is unreleasable and stays loaded; the menu's own is released.
			var images = new[] { "shared", "menu" }.Select(name => new Branonia.Framework.Objects.Models.Resources.ResourceImage(name, 64, 64) { ResourceFile = name }).ToArray();
			package.Resources.Resources.AddRange(images);
			menu.Layers[0].AddObject(new SpriteItem(menu.Layers[0], "shared", images[0], new ObjectTransform()));
			menu.Layers[0].AddObject(new SpriteItem(menu.Layers[0], "menu", images[1], new ObjectTransform()));
			next.Splash.Layers[0].AddObject(new SpriteItem(next.Splash.Layers[0], "shared", images[0], new ObjectTransform()));

			Gpu.Run(device =>
			{
				// The callback copies the same test image into the content folder under each
				// image's ResourceFile name, so both textures can be loaded.
				var player = Play.Start(device, package, new[] { next }, folder =>
				{
					foreach (var image in images)
						File.Copy(Path.Combine(System.AppContext.BaseDirectory, "data", "pixels.png"), Path.Combine(folder, image.ResourceFile + ".png"));
				});
				// The loop polls one frame at a time, for at most 50 frames, until the splash
				// exists.
				for (var i = 0; i < 50 && Scenes(player).Splash == null; i++)
					Play.Frames(player, 1);
				var splash = Scenes(player).Splash;
				Assert.True(splash.Visible);
				Assert.True(Scenes(player).isLoading);
				// The second argument differs between the two loads. After the load finishes, only
				// the texture requested with true is returned as the same instance.
				var shared = Scenes(player).Content.LoadTexture("shared", true);
				var menuTexture = Scenes(player).Content.LoadTexture("menu", false);
				Play.Frames(player, 20);
				Assert.Same(shared, Scenes(player).Content.LoadTexture("shared", true));
				Assert.NotSame(menuTexture, Scenes(player).Content.LoadTexture("menu", false));

				Assert.Equal("sc_next", Scenes(player).Scene.Name);
				Assert.NotNull(splash);
				Assert.False(splash.Visible);
				Assert.False(Scenes(player).isLoading);
			});

			// The splash initializes first. Then sc_next's Loaded runs with ball already findable,
			// and only after that its Initialized runs.
			Assert.Equal(new[] { "splash", "loaded ball", "initialized" }, Play.Log);
		}

		[Fact]
		public void PreloadedPackageStartsInTheMenuAsTheContentLoadDoes()
		{
			var package = Play.Package();
			Menu(package);
			package.CurrentScene = package.AddGameScene("other");

			Gpu.Run(device =>
			{
				Play.Start(device, package);
				BranoniaPlayer.PreloadPackage();
				try
				{
					var player = new BranoniaPlayer(Branonia.Framework.Rendering.RenderingFacade.Instance.Factory.CreateDriver(new Branonia.Framework.Rendering.MG.MonoGameNativeWindow(device)), "Content");
					player.Load();
					Play.Frames(player, 5);
					Assert.Equal("sc_menu", Scenes(player).Scene.Name);
				}
				finally
				{
					// The private static preloaded package is cleared through reflection, so
					// players started by later tests do not pick it up.
					typeof(BranoniaPlayer).GetField("_preloadedPackage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
				}
			});
		}

		[Fact]
		public void TransformAnimationsMoveAndFadeOverTime()
		{
			var package = Play.Package();
			var menu = Menu(package);
			Sprite(menu.Layers[0], "ball", 100, -100);
			// The scripts move ball to x 300 and fade its opacity to 0, each with a last argument
			// of 1.
			menu.Loaded = Sample.Script(new Event(), "object.SetPosition('ball', 300, -100, 0, 1);", "object.SetOpacity('ball', 0, 1);");

			// An object in no scene yet takes a transform change at once, with no event.
			new SpriteItem().RiseTransformChanged();

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				var ball = Scenes(player).Scene.FindObjectByName("ball");
				// The emitter test shows that one frame is 0.05 time units. By frame 15 each
				// change has run for part of the way, so only a middle range is accepted; 20 more
				// frames go past the end.
				Play.Frames(player, 10);
				Assert.InRange(ball.Transform.Position.X, 120f, 280f);
				Assert.InRange(ball.Color.A, 10, 245);
				Play.Frames(player, 20);
				Assert.Equal(new Vector(300, -100), ball.Transform.Position);
				Assert.Equal(0, ball.Color.A);
			});
		}

		[Fact]
		public void FrameAnimationShowsEachFrameForItsTime()
		{
			var package = Play.Package();
			var menu = Menu(package);
			var ball = Sprite(menu.Layers[0], "ball", 100, -100);
			var walk = new Branonia.Framework.Objects.Models.Resources.ResourceFrameAnimation("walk");
			walk.Frames = new[] { "one", "two", "three" }.Select(name => new Branonia.Framework.Objects.Models.Resources.FrameAnimationFrameResource
			{
				Texture = new Branonia.Framework.Objects.Models.Resources.ResourceImage(name), Diration = 0.5f, SizeX = 1, SizeY = 1, FrameSizeX = 10, FrameSizeY = 10,
			}).ToArray();
			package.Resources.Resources.Add(walk);
			ball.Components.Add(new Branonia.Framework.Objects.Models.Components.Animations.FrameAnimation { Name = "walk", Object = ball, FrameAnimationResource = walk });
			menu.Loaded = Sample.Script(new Event(), "spriteanimation.Play('ball', 'walk', false, false);");

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				var sprite = (SpriteItem)Scenes(player).Scene.FindObjectByName("ball");
				// Each frame lasts 0.5 units, which is ten steps at 0.05 per step. That is why the
				// image advances after each run of 10 frames.
				Play.Frames(player, 4);
				Assert.Equal("one", sprite.Image.Name);
				Play.Frames(player, 10);
				Assert.Equal("two", sprite.Image.Name);
				Play.Frames(player, 10);
				Assert.Equal("three", sprite.Image.Name);
			});
		}

		[Fact]
		public void TimerRaisesItsEventEveryInterval()
		{
			var package = Play.Package();
			var menu = Menu(package);
			var timer = new Timer(menu.Layers[0], "tick") { Interval = 0.5f };
			timer.Time = Sample.Script(new Event(), "log.Message('tick');");
			menu.Layers[0].AddObject(timer);
			timer.Enabled = true;

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				// Ticks from the startup frames are discarded, so only the 40-frame window is
				// counted.
				Play.Log.Clear();
				Play.Frames(player, 40);
			});

			// Forty steps span 2 units, which is four 0.5 intervals. Three or four ticks are
			// accepted, depending on where the first interval falls.
			Assert.InRange(Play.Log.Count(line => line == "tick"), 3, 4);
		}

		[Fact]
		public void DropOnAReceiverIsKeptAndElsewhereSpringsBack()
		{
			var package = Play.Package();
			var menu = Menu(package);
			var piece = Sprite(menu.Layers[0], "piece", 200, -384);
			piece.Draggable = true;
			piece.BackAfterDrag = true;
			piece.DragReceivers.Add(new Branonia.Framework.Objects.Models.Abstracts.DragReceiver { ObjectName = "target" });
			Sample.Script(piece.Drag, "log.Message(object.AreCollided('piece', 'target'));");
			piece.Drag.Script.Commands.Add(new Branonia.Framework.Script.ReturnScriptCommand { ScriptText = "true" });
			Sprite(menu.Layers[0], "target", 800, -384);

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				var moved = Scenes(player).Scene.FindObjectByName("piece");
				Play.Touch(player, 200, 384, MotionType.Down);
				Play.Touch(player, 500, 384, MotionType.Move);
				Play.Touch(player, 790, 384, MotionType.Move);
				// The release is at scene (790, -384), inside target's box, which spans 750 to 850
				// on x.
				Play.Touch(player, 790, 384, MotionType.Up);
				Play.Frames(player, 10);
				var dropped = moved.Transform.Position;
				// The piece stays near the release point even though BackAfterDrag is set, because
				// it was dropped on a receiver.
				Assert.InRange(dropped.X, 780, 800);

				Play.Touch(player, 790, 384, MotionType.Down);
				Play.Touch(player, 790, 700, MotionType.Move);
				Play.Touch(player, 790, 700, MotionType.Up);
				// While held, the piece follows the touch to y near -700. After release away from
				// the receiver, it returns to the earlier drop position within 10 frames.
				Assert.InRange(moved.Transform.Position.Y, -710, -690);
				Play.Frames(player, 10);
				Assert.Equal(dropped, moved.Transform.Position);
			});

			// Only one line is logged across both drags. A bare boolean logs as "True".
			Assert.Equal(new[] { "True" }, Play.Log);
		}

		[Fact]
		public void VariablesAreSavedInTheDataDirAndReadOnTheNextStart()
		{
			var package = Play.Package();
			var menu = Menu(package);
			menu.Loaded = Sample.Script(new Event(), "if (variable.GetValue('score') == null) { variable.SetValue('score', 5); log.Message('saved'); } else log.Message('read ' + variable.GetValue('score'));");

			Gpu.Run(device =>
			{
				// Two players are started one after the other. The first has no score yet, stores
				// 5 and logs "saved"; the second reads back the stored 5.
				Play.Frames(Play.Start(device, package), 10);
				Play.Frames(Play.Start(device, package), 10);
			});

			Assert.Equal(new[] { "saved", "read 5" }, Play.Log);
			Assert.True(File.Exists(Path.Combine(Play.Device, "data", "data", "com.branonia.game", "variables.pkg")));
		}

		[Fact]
		public void BillingAnswersUnpaidAndCachesWhatWasBought()
		{
			var package = Play.Package();
			Menu(package).Loaded = Sample.Script(new Event(),
				"asyncResult = billing.PurchaseProduct('full');",
				"asyncResult = billing.PurchaseProduct('gift');",
				"log.Message(billing.IsProductPurchased('full') + ' ' + billing.IsProductPurchased('gift'));");
			// This package is built separately and started second, so its first line shows what
			// the first run left behind.
			var again = new DataPackage();
			Menu(again).Loaded = Sample.Script(new Event(),
				"log.Message(billing.IsProductPurchased('gift'));",
				"asyncResult = billing.RestorePurchases(['full', 'gift']);",
				"log.Message(billing.IsProductPurchased('full') + ' ' + billing.IsProductPurchased('gift'));");
			// Only "gift" is granted, so every check expects "full" unpaid and "gift" bought.
			global::Framework.Utilities.Billing.StoreBilling.GrantForTest("gift");

			Gpu.Run(device =>
			{
				// Purchases complete asynchronously, so frames run until the expected number of
				// log lines appears.
				Play.FramesUntil(Play.Start(device, package), () => Play.Log.Count == 1);
				Play.FramesUntil(Play.Start(device, again), () => Play.Log.Count == 3);
			});

			// A boolean joined into a script string logs in lowercase, while a bare one logs as
			// "True". That is why the lines differ in case.
			Assert.Equal(new[] { "false true", "True", "false true" }, Play.Log);
			Assert.True(File.Exists(Path.Combine(global::Framework.Utilities.Billing.Android.BillingConfigurator.CacheFolder, "localData")));
		}

		[Fact]
		public void BackPressedReachesTheSceneThenItsGuiButNotWhileLoading()
		{
			var package = Play.Package();
			var menu = Menu(package);
			menu.Gui = package.AddGuiScene("gui");
			menu.BackPressed = Sample.Script(new Event { Sync = true }, "log.Message('scene back');");
			menu.Gui.BackPressed = Sample.Script(new Event { Sync = true }, "log.Message('gui back');");

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				// The first press comes right after Start, with no frames run. The second comes
				// after ten frames.
				BranoniaContext.Platform.BackPressed(null, null);
				Play.Frames(player, 10);
				BranoniaContext.Platform.BackPressed(null, null);
			});

			// Across the two presses, the scene's handler logs once, then the GUI's handler logs
			// once, and nothing else is logged.
			Assert.Equal(new[] { "scene back", "gui back" }, Play.Log);
		}

		[Fact]
		public void HoverThenLeavingRunTheHoverThenTheEndHoverScript()
		{
			var package = Play.Package();
			var button = Sprite(Menu(package).Layers[0], "button", 512, -384);
			Sample.Script(button.Hover, "log.Message('hover');");
			Sample.Script(button.EndHover, "log.Message('end hover');");

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				Play.Touch(player, 512, 384, MotionType.Hover);
				// Window (100, 100) is scene (100, -100), away from the button at the centre, so
				// the second hover ends the first one.
				Play.Touch(player, 100, 100, MotionType.Hover);
				Play.Frames(player, 2);
			});

			Assert.Equal(new[] { "hover", "end hover" }, Play.Log);
		}

		[Fact]
		public void BitmapFontTextBoundsAreAsWideAsTheLine()
		{
			// State is reset before the sample package is built without a player.
			Play.Reset();
			var package = Sample.Build();
			var title = (TextItem)package.FindSceneByName("sc_menu").FindObjectByName("title");
			Assert.Same(title.Font, package.FindResourceByFileName("font"));

			var size = title.GetFontString().Bounds.GetSize();

			// The text bounds measure 400 by 32 for the title's bitmap font.
			Assert.Equal(400, size.X);
			Assert.Equal(32, size.Y);
		}

		[Fact]
		public void EmitterSpawnsMovesFadesAndDrawsItsParticles()
		{
			var package = Play.Package();
			var sparks = new ParticlesEmitter
			{
				Name = "sparks", ParticlesCount = 30, SizeXMin = 40, SizeXMax = 40, SizeYMin = 40, SizeYMax = 40,
				VelocityXMin = 100, VelocityXMax = 100, VelocityYMin = 0, VelocityYMax = 0,
				AccelerationXMin = 0, AccelerationXMax = 0, AccelerationYMin = 0, AccelerationYMax = 0,
				LifeTimeMin = 1, LifeTimeMax = 1, StartAgeMin = 0, StartAgeMax = 0,
			};
			// Every particle gets size 40, x velocity 100, no acceleration and a lifetime of 1.
			sparks.Transform.Position = new Vector(512, -384);
			Menu(package).Layers[0].AddObject(sparks);

			Gpu.Run(device =>
			{
				var player = Play.Start(device, package);
				Play.Frames(player, 5);
				var emitter = ((ParticlesEmitter)Play.Scene(player).FindObjectByName("sparks")).GetEmitter();
				var before = emitter.Particles.Select(p => p.Position.X).ToArray();
				Play.Frames(player, 4);

				Assert.Equal(30, emitter.Particles.Count);
				// Four frames move each particle by 20 at velocity 100, so each frame advances
				// 0.05 units.
				Assert.All(emitter.Particles.Select((p, i) => p.Position.X - before[i]), moved => Assert.Equal(20, moved, 1));
				// At this age each particle's alpha lies strictly between 0 and 255.
				Assert.All(emitter.Particles, p => Assert.InRange(p.Color.A, 1, 254));

				// The 256 by 192 target is the 1024 by 768 window at a quarter scale, so the
				// emitter at scene (512, -384) lands near pixel (128, 96). Row 96 from x 110 to
				// 149 must contain red, and the corner pixel (20, 20) must not.
				var pixels = Gpu.Draw(device, () => player.Draw(0, 256, 192), 256, 192);
				var lit = Enumerable.Range(110, 40).Sum(x => Gpu.At(pixels, x, 96, 256).R);
				Assert.True(lit > 0);
				Assert.Equal(0, Gpu.At(pixels, 20, 20, 256).R);

				// Stopping an emitter that no longer runs is done at once.
				emitter.Terminate();
				Assert.False(emitter.Stop().IsExecuting);
			});
		}

		/// <summary>
		/// A minimal editor context: only Instance carries a value, and the editor passes it to the
		/// Edit hook.
		/// </summary>
		private class GridContext : System.ComponentModel.ITypeDescriptorContext
		{
			public object Instance { get; set; }
			public System.ComponentModel.IContainer Container { get { return null; } }
			public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public object GetService(System.Type serviceType) { return null; }
		}

		[Fact]
		public void EditorSurfaceHandsEditsAndExitToTheHostsHooks()
		{
			var transform = new ObjectTransform();
			var editor = (System.Drawing.Design.UITypeEditor)System.ComponentModel.TypeDescriptor.GetEditor(transform, typeof(System.Drawing.Design.UITypeEditor));
			Assert.IsType<Branonia.Framework.Objects.Models.Editors.ConverterTransform>(System.ComponentModel.TypeDescriptor.GetConverter(transform));
			Assert.Equal(System.Drawing.Design.UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
			// With no Edit hook set, EditValue returns the value it was given, unchanged.
			Assert.Same(transform, editor.EditValue(new GridContext { Instance = "owner" }, null, transform));
			var receiverName = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Branonia.Framework.Objects.Models.Abstracts.DragReceiver))["ObjectName"].Converter;
			// The ObjectName property's converter passes the string through unchanged.
			Assert.Equal("target", receiverName.ConvertFrom("target"));

			// The hook receives the context's Instance, and its return value becomes EditValue's
			// result.
			Branonia.Framework.Objects.Models.Editors.EditorTransform.Edit = (instance, value) => "edited for " + instance;
			var exits = 0;
			EditorPlatform.OnExit = (sender, e) => exits++;
			try
			{
				Assert.Equal("edited for owner", editor.EditValue(new GridContext { Instance = "owner" }, null, transform));
				new EditorPlatform().Exit();
				Assert.Equal(1, exits);
			}
			finally
			{
				// Both hooks are static, so they are reset here for the tests that run later.
				Branonia.Framework.Objects.Models.Editors.EditorTransform.Edit = null;
				EditorPlatform.OnExit = null;
			}
		}
	}
}
