/*
 * Runs the game loop on MonoGame. It builds a render driver and a BranoniaPlayer and loads
 * content. On each update it feeds the first touch point to the player and advances the player by
 * the real elapsed time, and on each draw it renders at the window size. Touch input and player
 * updates start only after the first Draw, which also hides the splash owned by GameActivity. Idle
 * time is counted in seconds and checked against 600 on every update, raising NoAction or Action.
 * A device reset rebuilds the driver, reloads resources and re-renders the current scene's layers
 * while the splash is shown.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.Utilities;

namespace BranoniaGame
{
    /// <summary>
    /// MonoGame host that turns the first touch into pointer motion for BranoniaPlayer, tracks idle
    /// time and reports it through NoAction and Action, and feeds update and frame-rate statistics.
    /// </summary>
    public class BranoniaGame : Game
    {
        /// <summary>
        /// Set by the activity right after construction. Draw and the device-reset handler call
        /// ShowSplash and HideSplash on it, so it must be assigned before Run.
        /// </summary>
        public GameActivity GameActivity;

        readonly GraphicsDeviceManager _graphics;

        private IRenderDriver _driver;

        private BranoniaPlayer _player;

        private int _count = 300;

        public BranoniaPlayer Player
        {
            get { return _player; }
        }

        /// <summary>
        /// Tick taken at the start of the last update. Both the updates-per-second sample and the
        /// update duration are measured from it.
        /// </summary>
        private long _lastUpdateTick;
        /// <summary>
        /// Seconds since the last touch that produced a motion. It is reset by any Pressed, Moved
        /// or Released touch, and by GameActivity on resume.
        /// </summary>
        public float NoActionTime;

        /// <summary>
        /// Becomes true on the first Draw. Until then Update returns before touch handling, idle
        /// tracking and the player update.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Tick taken at the start of the last draw, used like _lastUpdateTick for the frame
        /// statistics.
        /// </summary>
        private long _lastTick;

        public BranoniaGame()
        {
            _graphics = new GraphicsDeviceManager(this);

            _graphics.IsFullScreen = true;
            _graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            _graphics.ApplyChanges();
            Content.RootDirectory = Path.Combine("Content");

            Log.Instance.AnyLogHandler += (sender, e) => Console.WriteLine(e.Value);

            IsMouseVisible = true;
            // With a variable time step the elapsed time differs from frame to frame, so Update
            // and Draw pass it to the player in seconds.
            IsFixedTimeStep = false;
        } 

        protected override void Initialize()
        {
            // The device service is registered before the driver and player are created, so it is
            // already in the container when they are built.
            ServiceContainer.Default.AddService<IGraphicsDeviceService>(new GraphicsDeviceService()
            {
                GraphicsDevice = _graphics.GraphicsDevice
            });
            _driver = RenderingFacade.Instance.Factory.CreateDriver(new MonoGameNativeWindow(_graphics.GraphicsDevice));
            _player = new BranoniaPlayer(_driver, Content.RootDirectory);

            _graphics.GraphicsDevice.DeviceReset += OnGraphicsDeviceOnDeviceReset;

            base.Initialize();
        }

        public EventHandler NoAction;
        public EventHandler Action;

        private void OnGraphicsDeviceOnDeviceReset(object sender, EventArgs args)
        {
            GameActivity.ShowSplash();
            // The new driver is handed to the graphics manager before resources are released and
            // reloaded, so the reload and the re-rendered layers go through the driver for the new
            // device.
            _driver = RenderingFacade.Instance.Factory.CreateDriver(new MonoGameNativeWindow(_graphics.GraphicsDevice));
            Player.Context.GraphicsManager.Driver = _driver;
            Player.Context.GraphicsManager.RenderList.ReleaseRenderResources();
            Player.Context.SceneManager.Content.ReloadResources();
            // Scene, GUI and splash layers are re-rendered in that order. A current scene that is
            // not a GameScene is left untouched.
            var scene = Player.Context.SceneManager.Package.CurrentScene as GameScene;
            if (scene != null)
            {
                foreach (var layer in scene.Layers)
                {
                    Player.Context.SceneManager.RenderLayer(layer);
                }
                if (scene.Gui != null)
                {
                    foreach (var layer in scene.Gui.Layers)
                    {
                        Player.Context.SceneManager.RenderLayer(layer);
                    }
                }
                if (scene.Splash != null)
                {
                    foreach (var layer in scene.Splash.Layers)
                    {
                        Player.Context.SceneManager.RenderLayer(layer);
                    }
                } 
            }
            GameActivity.HideSplash();
        }

        protected override void LoadContent()
        {
            // Keeps the window's aspect ratio at the fixed viewport height: a 1920 by 1080 window
            // with a viewport height of 720 gives a width of 1280.
            _player.Context.SceneManager.ViewPortWidth = Window.ClientBounds.Width * _player.Context.SceneManager.ViewPortHeight / Window.ClientBounds.Height;
            _player.Load();
            // Ten updates of 0.1 s advance the player by one second before the first frame is
            // drawn.
            for (var i = 0; i < 10; i++)
                _player.Update(0.1f);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Updates per second are sampled from the gap since the previous update, so 16 ms
            // gives 1000 / 16 = 62 by integer division. A zero gap is skipped to avoid dividing by
            // zero.
            var m = Environment.TickCount - _lastUpdateTick;
            if (m > 0)
                Statistics.Instance.Update.Ups.AddValue((int)(1000 / m));
            _lastUpdateTick = Environment.TickCount;

            base.Update(gameTime);
            // The Back button is checked before the loaded test, so it reaches the platform
            // handler even while loading.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed && BranoniaContext.Platform.BackPressed != null) BranoniaContext.Platform.BackPressed(null, null);

            if (!_loaded)
            return;

            // Only the first touch point is used. With no touches the default location is Invalid,
            // and it is still sent to the player as None.
            var touch = TouchPanel.GetState().FirstOrDefault();
            var state = MotionType.None;
            switch (touch.State)
            {
                case TouchLocationState.Invalid:
                    break;
                case TouchLocationState.Moved:
                    state = MotionType.Move;
                    break;
                case TouchLocationState.Pressed:
                    state = MotionType.Down;
                    break;
                case TouchLocationState.Released:
                    state = MotionType.Up;
                    break;
            }
            _player.Motion(new PointerMotionState()
            {
                X = touch.Position.X,
                Y = touch.Position.Y,
                State = state
            });

            // Milliseconds are turned into seconds, so the limit of 600 means ten minutes without
            // a touch.
            NoActionTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
            if (state != MotionType.None)
                NoActionTime = 0;

            // One of the two events fires on every update, not only when the state changes, so
            // handlers must tolerate repeats.
            if (NoActionTime > 600)
            {
                if (NoAction != null)
                    NoAction(null, null);
            }
            else
                if (Action != null)
                    Action(null, null);

            _count--;
            _player.Update((float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0));
            // Measured from the tick taken at the start of this update, so it covers input
            // handling, the idle events and the player update.
            Statistics.Instance.Update.UpdateTime.AddValue((int)(Environment.TickCount - _lastUpdateTick));
        }

        protected override void Draw(GameTime gameTime)
        {
            // Frames per second use the same integer sampling as the update rate.
            var m = Environment.TickCount - _lastTick;
            if (m > 0)
                Statistics.Instance.Rendering.Fps.AddValue((int)(1000 / m));
            _lastTick = Environment.TickCount;

            if (!_loaded)
            {
                _loaded = true;
                GameActivity.HideSplash();
            }

            _player.Draw((float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0), Window.ClientBounds.Width, Window.ClientBounds.Height);

            base.Draw(gameTime);

            // Time spent in this draw, measured from its starting tick.
            Statistics.Instance.Rendering.Batching.AddValue((int)(Environment.TickCount - _lastTick));
        }
    }

    /// <summary>
    /// Pairs a graphics manager with a camera and holds no logic of its own.
    /// </summary>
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
