/*
 * Hosts a saved game package for play. The constructor builds a BranoniaContext on the content
 * path and registers the context's own graphics manager with a null camera, so that manager draws
 * through the scene camera. Load uses the package kept by the static PreloadPackage, or else reads
 * "package.pkg" from the content bundle. Either way it starts on the scene "sc_menu" when one
 * exists and reloads the scene each time the package reports CurrentSceneChanged. On each frame,
 * Update advances the scene and Draw fetches the scene camera, clears the target and renders every
 * registered graphics manager. Input events are turned into motion types and hit-tested against
 * the camera that the last Draw fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Objects
{
	public class BranoniaPlayer
	{
		/// <summary>
		/// Owns the scene manager, the graphics manager and the loaded package that every other
		/// member here works through.
		/// </summary>
		private readonly BranoniaContext _context;
		public BranoniaContext Context
		{
			get { return _context; }
		}

		private readonly IRenderDriver _driver;
		private IRenderDriver Driver
		{
			get { return _driver; }
		}

		/// <summary>
		/// Draw replaces this with the scene camera on every frame. Before the first Draw, Motion
		/// tests against this default perspective camera.
		/// </summary>
		private CameraPerspective _camera = new CameraPerspective();
		/// <summary>
		/// Static, so every player instance shares it. PreloadPackage sets it and LoadInternal
		/// reads it.
		/// </summary>
		private static DataPackage _preloadedPackage;
		/// <summary>
		/// Holds the last mouse state so that Motion can find press and release edges by comparing
		/// against it.
		/// </summary>
		private MouseMotionState _prevMouseState = new MouseMotionState();
		public Color BackGround = Color.Black;
		/// <summary>
		/// Each entry pairs a graphics manager with an optional camera. A null camera means "draw
		/// with the current scene camera". AddGraphicsManager keeps any given pair from being added
		/// twice.
		/// </summary>
		private readonly List<GraphicsManagerContainer> _graphicsContainers = new List<GraphicsManagerContainer>();
		public BranoniaPlayer(IRenderDriver driver, string contentPath)
		{
			_driver = driver;
			_context = new BranoniaContext(contentPath);
			_context.GraphicsManager.Driver = _driver;
			// A null camera makes the context's own manager follow whichever scene camera is
			// active.
			AddGraphicsManager(_context.GraphicsManager, null);
		}

		public static void PreloadPackage()
		{
			// The package is read from the raw Android resource bundle, not from the content path.
			using (var stream = Branonia.Framework.Resources.MG.Android.AndroidResourceBundle.Provider.OpenResource("raw", "package.pkg"))
			{
				var package = BranoniaSerializer.Instance.Deserialize(stream, false) as DataPackage;
				// If the stream does not deserialize to a DataPackage, nothing is stored, and
				// LoadInternal then reads from the content bundle instead.
				if (package == null)
					return;
				package.PlayMode = true;
				package.CurrentScene = package.Scenes.FirstOrDefault(s => s.Name == "sc_menu") ?? package.CurrentScene;
				
				_preloadedPackage = package;
			}
		}

		public void LoadInternal()
		{
			if (_preloadedPackage != null)
			{
				// This path passes the preloaded package object straight to the context.
				var package = _preloadedPackage;
				_context.LoadPackage(package);
				_context.SceneManager.LoadScene(package.CurrentScene);
				package.Delegate.CurrentSceneChanged += (sender, e) =>
				{
					_context.SceneManager.LoadScene(package.CurrentScene);
				};
			}
			else
			{
				using (var stream = _context.SceneManager.Content.OpenStream("package.pkg"))
				{
					var package = BranoniaSerializer.Instance.Deserialize(stream, false) as DataPackage;
					if (package == null)
						return;

					package.PlayMode = true;
					package.CurrentScene = package.Scenes.FirstOrDefault(s => s.Name == "sc_menu") ?? package.CurrentScene;
					// Rebuilds the links between scenes, objects, components and resources, so the
					// package is wired up before the context and scene manager see it.
					Updates.UpdateScenesLinks(package);
					_context.LoadPackage(package);
					_context.SceneManager.LoadScene(package.CurrentScene);
					package.Delegate.CurrentSceneChanged += (sender, e) =>
					{
						_context.SceneManager.LoadScene(package.CurrentScene);
					};
				}
			}
		}

		public void Load()
		{
			LoadInternal();
		}

		public void Motion(MouseMotionState mouse)
		{
			if (mouse.Pressed)
			{
				// Examples: pressed now and pressed before gives Move; pressed now but not before
				// gives Down; released now but pressed before gives Up; released both times gives
				// Hover.
				_context.SceneManager.Motion(_camera, new Vector(mouse.X, mouse.Y), _prevMouseState.Pressed ? MotionType.Move : MotionType.Down);
			}
			else
			{
				_context.SceneManager.Motion(_camera, new Vector(mouse.X, mouse.Y), _prevMouseState.Pressed ? MotionType.Up : MotionType.Hover);
			}
			// Stored after dispatch so that the next call compares against this event.
			_prevMouseState = mouse;
		}

		public void Motion(PointerMotionState pointer)
		{
			// Pointer input already carries its motion type, so no earlier state is needed.
			_context.SceneManager.Motion(_camera, new Vector(pointer.X, pointer.Y), pointer.State);
		}

		public void Motion(float x, float y, MotionType motionType)
		{
			// Forces play mode, then ends any ongoing Move, Hover, Down and Up motions in the
			// scene manager.
			_context.Package.PlayMode = true;
			_context.SceneManager.StopMotion(MotionType.Move);
			_context.SceneManager.StopMotion(MotionType.Hover);
			_context.SceneManager.StopMotion(MotionType.Down);
			_context.SceneManager.StopMotion(MotionType.Up);
		}
		
		public void AddGraphicsManager(GraphicsManager graphicsManager, CameraBase camera)
		{
			// A pair counts as a duplicate only when both the camera and the manager match. Adding
			// a duplicate does nothing.
			var container = _graphicsContainers.FirstOrDefault(t => t.Camera == camera && t.GraphicsManager == graphicsManager);
			if (container != null)
				return;
			_graphicsContainers.Add(new GraphicsManagerContainer(graphicsManager, camera));
		}
		public void RemoveGraphicsManager(GraphicsManager graphicsManager, CameraBase camera)
		{
			var container = _graphicsContainers.FirstOrDefault(t => t.Camera == camera && t.GraphicsManager == graphicsManager);
			// Removing a pair that was never added does nothing.
			if (container == null)
				return;
			_graphicsContainers.Remove(container);
		}

		private void DrawContainer(GraphicsManager graphicsManager, CameraBase camera, float width, float height)
		{
			// Reached only when the container has no camera and the scene also returned none; that
			// manager is then skipped for the frame.
			if (camera == null)
				return;
			// The viewport takes the current frame size before Apply, so the camera's projection
			// matches this frame's size.
			camera.ViewPortWidth = width;
			camera.ViewPortHeight = height;

			camera.Apply();
			graphicsManager.Render(Driver, camera);
		}

		public void Draw(float time, float width, float height)
		{
			// Fetched on every frame so that a scene switch changes the camera at once, for
			// drawing and for later Motion calls.
			_camera = _context.SceneManager.GetSceneCamera();

			foreach (var container in _graphicsContainers)
			{
				// Managers registered without a driver are given the player's driver here, before
				// any rendering.
				if (container.GraphicsManager.Driver == null)
					container.GraphicsManager.Driver = Driver;
			}
			// Cleared once for all containers with depth 1, so each manager then draws over the
			// output of the ones before it, in list order.
			Driver.Clear(BackGround.Value, 1f);
			foreach (var container in _graphicsContainers)
				DrawContainer(container.GraphicsManager, container.Camera ?? _camera, width, height);

			Driver.Finish();
		}
		public void Update(float time)
		{
			// Play mode is set again on every update, before the scene advances by the elapsed
			// time.
			_context.Package.PlayMode = true;
			_context.SceneManager.UpdateScene(time);
		}
	}

	internal class GraphicsManagerContainer
	{
		public GraphicsManager GraphicsManager;
		public CameraBase Camera;
		public GraphicsManagerContainer(GraphicsManager graphicsManager, CameraBase camera)
		{
			GraphicsManager = graphicsManager;
			Camera = camera;
		}
	}
}
