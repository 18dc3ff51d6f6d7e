/*
 * Runs the lifecycle of one current scene: loading it, updating it each frame, routing pointer
 * input to its controls and keeping render resources in step with model changes. LoadScene shows
 * any splash at once, then queues commands on a fresh ScriptMachine, and UpdateScene runs them one
 * DoStep per frame. While that machine is unfinished, scene updates and back presses are held
 * back. The main load command releases the previous scene's resources, lazily deserializes layers,
 * wires the package delegate's change events and sound callbacks to this manager, renders
 * everything and raises Loaded and Initialized. Scene, GameScene, Splash, Package, Delegate and
 * the shared Transforms list are the state that these paths share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Engine;
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Engine.Sound;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects
{
    public class SceneManager
    {
        /// <summary>
        /// Owner package of the loaded scene. It is replaced in LoadScene when a new scene's
        /// OwnerPackage differs, and Motion reads its PlayMode without a null check.
        /// </summary>
        public DataPackage Package;
        /// <summary>
        /// Package delegate whose events this manager has subscribed to. Handlers are attached only
        /// when Package.Delegate differs from this value.
        /// </summary>
        public DataPackageDelegate Delegate;
        private readonly GraphicsManager _graphicsManager;
        /// <summary>
        /// Maps an exact model type to the adapter type that Render creates for IAdaptive models
        /// without an adapter. Lookup uses GetType(), so subclasses of a registered type get no
        /// adapter.
        /// </summary>
        private readonly Dictionary<Type, Type> _typeToAdapter = new Dictionary<Type, Type>();
        private readonly RenderersManager _renderersManager;
        /// <summary>
        /// False from LoadScene until ScriptMachine.DoStep returns false. Until then UpdateScene
        /// stops after the GUI update and BackPressed does nothing.
        /// </summary>
        private bool _scriptMachineDone;
        /// <summary>
        /// Set by LoadScene(BasicScene) and cleared only by its last queued command.
        /// </summary>
        public bool isLoading = false;
        /// <summary>
        /// Replaced by each load, so commands still queued from an earlier load are dropped with
        /// the old machine.
        /// </summary>
        public ScriptMachine ScriptMachine = new ScriptMachine();

        /// <summary>
        /// Default viewport size, copied onto scenes by LoadScene and by the ViewPort setters.
        /// </summary>
        private int _viewPortWidth = 1024;

        private int _viewPortHeight = 768;

        public GameScene GameScene;

        public SplashScene Splash;

        /// <summary>
        /// Track is the soundtrack now playing. NextTrack is the one it fades into. TrackFade is
        /// the fade length and TrackTime is the time elapsed in the current fade, both in the units
        /// of UpdateScene's timeDelta.
        /// </summary>
        public SoundTrack Track;

        public SoundTrack NextTrack;

        public float TrackFade;

        public float TrackTime;

        #region
        public GraphicsManager GraphicsManager
        {
            get { return _graphicsManager; }
        }
        #endregion
        /// <summary>
        /// Scene that was current before the latest LoadScene. The load command removes render
        /// resources whose ActualScene is this scene or its GUI.
        /// </summary>
        protected BasicScene PrevScene;

        /// <summary>
        /// Registers the Skeleton adapter, creates the content bundle from contentPath and hands it
        /// to the render engine. It then subscribes to the platform back button, so the platform
        /// keeps a reference to this manager.
        /// </summary>
        public SceneManager(RenderersManager renderersManager, GraphicsManager graphicsManager, string contentPath)
        {
            _graphicsManager = graphicsManager;
            _renderersManager = renderersManager;
            _typeToAdapter.Add(typeof (Skeleton), typeof(Adapters.SpineSkeletonAdapter));
            Content = new ContentBundle(_graphicsManager, contentPath);
            _graphicsManager.RenderEngine.SetContent(Content);


            BranoniaContext.Platform.BackPressed += BackPressed;
        }


        /// <summary>
        /// Raises the current scene's BackPressed and then, for a game scene with a GUI, the GUI's
        /// BackPressed too. Both can fire for one press.
        /// </summary>
        void BackPressed(object sender, EventArgs eventArgs)
        {
            if (isLoading)
                return;
            if (!_scriptMachineDone)
                return;

            var scene = Scene;

            if (scene != null)
            {
                if (scene.BackPressed != null)
                {
                    scene.BackPressed.Rise(scene);
                }
                if (GameScene != null && GameScene.Gui != null)
                    if (GameScene.Gui.BackPressed != null)
                    {
                        GameScene.Gui.BackPressed.Rise(GameScene.Gui);
                    }
            }
        }

        public void UpdateScene(float timeDelta)
        {
            // HighlightLevel is a sawtooth: it grows by timeDelta and drops by 1.5 once above
            // 0.75, so it stays within (-0.75, 0.75]. For example, 0.7 plus 0.1 gives 0.8, which
            // becomes -0.7.
            GraphicsManager.HighlightLevel += timeDelta;

            while (GraphicsManager.HighlightLevel > 0.75f)
            {
                GraphicsManager.HighlightLevel -= 1.5f;
            }

            // Runs after the cycle, so a package with highlighting off sees 0 every frame.
            if (Package != null)
                if (!Package.EnableHighlighting)
                    GraphicsManager.HighlightLevel = 0f;

            if (!_scriptMachineDone)
            {
                // Exactly one DoStep per frame. The load sequence counts as done on the first call
                // that returns false, and the machine is not stepped again after that.
                _scriptMachineDone = !ScriptMachine.DoStep(null);
            }
            // The splash updates even with no scene and during loading, so it can animate while
            // the load commands run.
            if (Splash != null)
                if (Splash.Visible)
                {
                    Splash.Update(timeDelta);
                }
            if (Scene == null) return;
            // Counts from the GUI are added to the scene's own counts for the statistics below.
            int additionalScriptsCount = 0, additionalUpdateObjectsCount = 0;

            int additionalUpdateLayersObjectsCount = 0, additionalOneTimeUpdateLayersObjectsCount = 0;
            int additionalObjectsChanged = 0,
                additionalObjectsTransformChanged = 0;
            var gameScene = Scene as GameScene;
            if (gameScene != null)
            {
                // The GUI updates before the pause and loading checks, so it keeps running while
                // the scene is paused or still loading. Its counters are zeroed before Update and
                // read after it, so they cover this frame only.
                var gui = gameScene.Gui;
                if (gui != null)
                {
                    additionalScriptsCount = gui.ScriptsCount;
                    additionalUpdateObjectsCount = gui.UpdateObjectsCount;
                    gui.UpdateLayersObjectsCount = 0;
                    gui.OneTimeUpdateLayersObjectsCount = 0;
                    gui.ObjectsChanged = 0;
                    gui.ObjectsTransformChanged = 0;
                    gui.Update(timeDelta);
                    additionalUpdateLayersObjectsCount = gui.UpdateLayersObjectsCount;
                    additionalOneTimeUpdateLayersObjectsCount = gui.OneTimeUpdateLayersObjectsCount;
                    additionalObjectsChanged = gui.ObjectsChanged;
                    additionalObjectsTransformChanged = gui.ObjectsTransformChanged;
                }
            }

            // A paused or loading scene freezes the scene update, the music crossfade and the
            // statistics.
            if (Scene.IsPaused) return;
            if (!_scriptMachineDone) return;
            // Object and script counts are taken before Update. The layer and change counts below
            // are taken after it.
            Statistics.Instance.Update.ObjectsUpdating = Scene.UpdateObjectsCount + additionalUpdateObjectsCount;
            Statistics.Instance.Update.ScriptsExecuting = Scene.ScriptsCount + additionalScriptsCount;
            Scene.UpdateLayersObjectsCount = 0;
            Scene.OneTimeUpdateLayersObjectsCount = 0;
            Scene.ObjectsChanged = 0;
            Scene.ObjectsTransformChanged = 0;
            Scene.Update(timeDelta);
            UpdateMusic(timeDelta);
            Statistics.Instance.Update.LayerObjectsUpdating = Scene.UpdateLayersObjectsCount + additionalUpdateLayersObjectsCount;
            Statistics.Instance.Update.OneTimeLayerObjectsUpdating = Scene.OneTimeUpdateLayersObjectsCount + additionalOneTimeUpdateLayersObjectsCount;
            Statistics.Instance.Update.ObjectsChanged = Scene.ObjectsChanged + additionalObjectsChanged;
            Statistics.Instance.Update.ObjectsChangeTransform = Scene.ObjectsTransformChanged + additionalObjectsTransformChanged;

        }

        /// <summary>
        /// Loads scene as the new current scene through queued script-machine commands. Passing the
        /// scene that is already current does nothing.
        /// </summary>
        public void LoadScene(BasicScene scene)
        {
            if (Scene == scene)
                return;

            if (Scene != null)
            {
                // Empties the outgoing scene's layer list. If that game scene is loaded again, its
                // empty Layers makes the load command deserialize it from its content file again.
                Scene.Layers.Clear();   
            }
            if (scene != null)
            {
                scene.ClearAction();

                scene.ViewPortWidth = ViewPortWidth;
                scene.ViewPortHeight = ViewPortHeight;
            }


            // Resets the shared Transforms list. Slots are allocated again by ObjectLoad while the
            // new scene renders, so TransformIndex values from the old scene no longer apply.
            _graphicsManager.ClearTransforms();
            isLoading = true;
            PrevScene = Scene;


            ScriptMachine = new ScriptMachine();
            _scriptMachineDone = false;
            // GameScene is null for scenes that are not game scenes, and the splash is taken only
            // from a game scene.
            GameScene = scene as GameScene;
            Splash = null;
            if (GameScene != null)
            {

                Splash = GameScene.Splash;
                // Subscribes to a package delegate's events and fills its player callbacks once
                // for each delegate change. This block sets Pause and Resume, which the similar
                // block inside the load command does not.
                if (Package != scene.OwnerPackage)
                {
                    Package = scene.OwnerPackage;
                    if (Delegate != Package.Delegate)
                    {
                        Delegate = Package.Delegate;
                        Delegate.Scene.Changed += SceneChanged;
                        Delegate.Layer.Removed += LayerRemoved;
                        Delegate.Layer.Changed += LayerChange;
                        Delegate.VisualObject.Removed += VisualObjectRemoved;
                        Delegate.VisualObject.Changed += VisualObjectChanged;
                        Delegate.VisualObject.Added += VisualObjectChanged;
                        Delegate.VisualObject.TransformChanged += VisualObjectTransformChanged;
                        Delegate.PlayerDelegate.Pause = (sender, args) => Content.PauseSounds();
                        Delegate.PlayerDelegate.Resume = (sender, args) => Content.ResumeSounds();
                        Delegate.PlayerDelegate.PlaySound = PlaySound;
                        Delegate.PlayerDelegate.StopSound = StopSound;
                        Delegate.PlayerDelegate.PlaySoundEffect = PlaySoundEffect;
                        Delegate.PlayerDelegate.StopSoundEffect = StopSoundEffect;
                        Delegate.PlayerDelegate.PlaySoundTrack = PlaySoundTrack;
                        Delegate.PlayerDelegate.PauseSoundTrack = PauseSoundTrack;
                        Delegate.PlayerDelegate.ResumeSoundTrack = ResumeSoundTrack;
                        Delegate.PlayerDelegate.StopSoundTrack = StopSoundTrack;

                    }
                }
            }

            // The splash is shown, rendered and initialized right away, before any queued command
            // runs, so it is visible during the first loading frames.
            if (Splash != null)
            {
                Splash.Visible = true;
                foreach (var layer in Splash.Layers)
                {
                    RenderLayer(layer);
                }
                if (Splash.Initialized != null)
                {
                    Splash.Initialized.Rise(Splash);
                }

            }
            // Queued first, ahead of the main load command.
            if (Splash != null)
                if (Splash.Start != null)
                    ScriptMachine.Commands.Add(new NativeAsyncCommand(() => Splash.Start.Rise(Splash)));


            // Main load command. It resets the scene, releases old resources, assigns Scene, loads
            // layers if needed, renders, and raises Loaded.
            ScriptMachine.Commands.Add(new NativeCommand(() =>
                {

                    if (scene != null)
                    {

                        // Swaps in an empty delegate while RenewScript and the resets run. The
                        // change events they raise then reach none of this manager's handlers,
                        // which are attached to the original delegate. The original is put back
                        // afterwards.
                        var package = scene.Package;
                        var packageDelegate = package.Delegate;
                        package.SetDelegate(new DataPackageDelegate());
                        scene.Package.RenewScript();
                        // Game scene and GUI state is reset only when the package is in play mode.
                        if (scene.Package.PlayMode)
                        {
                            var gameScene = scene as GameScene;
                            if (gameScene != null)
                            {
                                if (gameScene.Gui != null)
                                    gameScene.Gui.Reset();


                                gameScene.Reset();

                            }
                        }

                        package.SetDelegate(packageDelegate);
                        
                    }


                    // Removes the previous scene's and its GUI's render resources, then releases
                    // content, the geometry tree and the render list for everything.
                    _renderersManager.RemoveAllRenderResources(o => o.ActualScene == PrevScene);
                    var prevGameScene = PrevScene as GameScene;
                    if (prevGameScene != null)
                    {
                        _renderersManager.RemoveAllRenderResources(o => o.ActualScene == prevGameScene.Gui);
                    }


                    Content.ReleaseResources();
                    _graphicsManager.GeometryTree.Clear();
                    _graphicsManager.RenderList.ReleaseRenderResources();


                    // The splash is rendered again because the releases just above also dropped
                    // its resources.
                    if (Splash != null)
                    {
                        foreach (var layer in Splash.Layers)
                        {
                            RenderLayer(layer);
                        }
                    }


                    // Scene changes only here, so until this command runs Scene still names the
                    // previous scene.
                    Scene = scene;

                    if (Scene == null) return;



                    // A game scene with no layers, either new or emptied by an earlier LoadScene,
                    // takes its layers from "<Name>.moonscene". A scene named Level1 reads
                    // Level1.moonscene. Only Layers is copied from the deserialized scene, and
                    // then the viewport and the package's scene links are updated.
                    if (GameScene != null)
                        if (GameScene.Layers.Count == 0)
                        {
                            var path = GameScene.Name + ".moonscene";

                            using (var stream = Content.OpenStream(path))
                            {
                                var package = GameScene.Package;
                                var tmpScene = BranoniaSerializer.Instance.Deserialize(stream) as BasicScene;

                                GameScene.Layers = tmpScene.Layers;
                                GameScene.ViewPortWidth = ViewPortWidth;
                                GameScene.ViewPortHeight = ViewPortHeight;
                                if (GameScene.Gui != null)
                                {
                                    GameScene.Gui.ViewPortWidth = ViewPortWidth;
                                    GameScene.Gui.ViewPortHeight = ViewPortHeight;
                                }


                                Updates.UpdateScenesLinks(package);
                            }
                        }


                   
                    
                    // Repeats the delegate wiring for scenes that are not game scenes, which
                    // skipped the early block.
                    if (Package != scene.OwnerPackage)
                    {
                        Package = scene.OwnerPackage;
                        if (Delegate != Package.Delegate)
                        {
                            Delegate = Package.Delegate;
                            Delegate.Scene.Changed += SceneChanged;
                            Delegate.Layer.Removed += LayerRemoved;
                            Delegate.Layer.Changed += LayerChange;
                            Delegate.VisualObject.Removed += VisualObjectRemoved;
                            Delegate.VisualObject.Changed += VisualObjectChanged;
                            Delegate.VisualObject.Added += VisualObjectChanged;
                            Delegate.VisualObject.TransformChanged += VisualObjectTransformChanged;
                            Delegate.PlayerDelegate.PlaySound = PlaySound;
                            Delegate.PlayerDelegate.StopSound = StopSound;
                            Delegate.PlayerDelegate.PlaySoundEffect = PlaySoundEffect;
                            Delegate.PlayerDelegate.StopSoundEffect = StopSoundEffect;
                            Delegate.PlayerDelegate.PlaySoundTrack = PlaySoundTrack;
                            Delegate.PlayerDelegate.PauseSoundTrack = PauseSoundTrack;
                            Delegate.PlayerDelegate.ResumeSoundTrack = ResumeSoundTrack;
                            Delegate.PlayerDelegate.StopSoundTrack = StopSoundTrack;
                        }
                    }
                    // Marks the scene current in its package through the silent variant.
                    Scene.Package.SetCurrentSceneSilent(Scene);


                    // Renders the scene's layers and then its camera.
                    Scene.Visible = true;
                    foreach (var layer in Scene.Layers)
                    {
                        RenderLayer(layer);
                    }

                    Render(Scene.Camera);
                    // Loaded events are raised only for game scenes: first the scene's, then its
                    // GUI's.
                    if (GameScene != null)
                    {
                        if (Scene.Loaded != null)
                        {
                            Scene.Loaded.Rise(Scene);
                        }
                        if (GameScene.Gui != null)
                            if (GameScene.Gui.Loaded != null)
                            {
                                GameScene.Gui.Loaded.Rise(GameScene.Gui);
                            }
                    }
                    // Runs five Update calls of 0.01 each, 0.05 in total, before the GUI layers
                    // render and Initialized is raised.
                    for (int i = 0; i < 5; i++)
                    {
                        Scene.Update(0.01f);
                    }
                }));
            // GUI layers render in their own command, a step after the scene itself.
            ScriptMachine.Commands.Add(new NativeCommand(() =>
                {
                    if (GameScene != null)
                        if (GameScene.Gui != null)
                            foreach (var layer in GameScene.Gui.Layers)
                            {
                                RenderLayer(layer);
                            }
                }));
            if (Splash != null)
                if (Splash.Finish != null)
                    ScriptMachine.Commands.Add(new NativeAsyncCommand(() => Splash.Finish.Rise(Splash)));
            // Final command: hides the splash, raises Initialized on the scene and then the GUI,
            // and ends loading.
            ScriptMachine.Commands.Add(new NativeCommand(() =>
                {
                    if (Scene == null) return;
                    if (Splash != null)
                    {
                        Splash.Visible = false;
                    }
                    if (Scene.Initialized != null)
                    {
                        Scene.Initialized.Rise(Scene);
                    }
                    if (GameScene != null)
                        if (GameScene.Gui != null)
                            if (GameScene.Gui.Initialized != null)
                            {
                                GameScene.Gui.Initialized.Rise(GameScene.Gui);
                            }
                    isLoading = false;
                }));

        }

        /// <summary>
        /// Counts the change on the object's scene and updates its renderer. An object with
        /// OptimizeTransform has its full transform written into its slot in Transforms, and its
        /// children are not retransformed here. Any other object recurses into its children.
        /// </summary>
        private void Retransform(VisualObject value)
        {
            value.Scene.ObjectsTransformChanged += 1;
            _renderersManager.UpdateTransform(value);
            if (value.OptimizeTransform)
            {
                Transforms[value.TransformIndex] = value.GetFullTransform(true);
                return;
            }
            foreach (var child in value.Childs)
            {
                Retransform(child);
            }
        }

        private void VisualObjectTransformChanged(object sender, ChangeObjectEventArgs<VisualObject> e)
        {
            Retransform(e.Value);
        }

        /// <summary>
        /// Stops the sound's cached instance. Nothing happens if no instance has been created.
        /// </summary>
        private void StopSound(object sender, SoundArgs e)
        {
            var inst = e.Sound.GetSoundEffectInstance() as SoundEffectInstance;
            if (inst != null)
                inst.Stop();
        }

        /// <summary>
        /// Creates an instance from the content bundle the first time and caches it on the sound,
        /// so later calls to this method and to StopSound reuse it.
        /// </summary>
        private void PlaySound(object sender, SoundArgs e)
        {
            var inst = e.Sound.GetSoundEffectInstance() as SoundEffectInstance;
            if(inst == null)
            {
                inst = Content.LoadSoundEffect(e.Sound.SoundEffect.ResourceFile).CreateInstance();
                e.Sound.SetSoundEffectInstance(inst);
            }
            inst.Play(e.Looped);
        }

        /// <summary>
        /// This and the soundtrack handlers below act on whatever the content bundle returns for
        /// the resource file. They do not touch Track, NextTrack or the fade state.
        /// </summary>
        private void StopSoundEffect(object sender, SoundEffectArgs e)
        {
            Content.LoadSoundEffect(e.Effect.ResourceFile).Stop();
        }

        private void StopSoundTrack(object sender, SoundTrackArgs e)
        {
            Content.LoadSoundTrack(e.Track.ResourceFile).Stop();
        }

        private void ResumeSoundTrack(object sender, SoundTrackArgs e)
        {
            Content.LoadSoundTrack(e.Track.ResourceFile).Resume();
        }

        private void PauseSoundTrack(object sender, SoundTrackArgs e)
        {
            Content.LoadSoundTrack(e.Track.ResourceFile).Pause();
        }

        /// <summary>
        /// Fades Track out linearly over TrackFade and then switches to NextTrack at full volume.
        /// With TrackFade 2 and TrackTime 0.5 the volume is 0.75, and once TrackTime passes 2 the
        /// switch happens. A TrackFade of 0 switches on the first positive delta, and the guard
        /// avoids dividing by zero.
        /// </summary>
        public void UpdateMusic(float timeDelta)
        {
            if (NextTrack == null)
                return;
            if(Track == null)
                return;
            TrackTime += timeDelta;
            if(TrackTime > TrackFade)
            {
                Track.Stop();
                Track = NextTrack;
                Track.Play();
                Track.SetVolume(1f);
                NextTrack = null;
            }
            else
            {
                if(TrackFade > 0)
                    Track.SetVolume((TrackFade - TrackTime) / TrackFade);
            }
        }

        /// <summary>
        /// With no current track the new one plays at once with no fade. Otherwise it becomes
        /// NextTrack and the fade restarts, while Track keeps playing until UpdateMusic switches.
        /// Calling this again during a fade replaces NextTrack and restarts the timer.
        /// </summary>
        private void PlaySoundTrack(object sender, SoundTrackArgs e)
        {
            if(Track == null)
            {
                Track = Content.LoadSoundTrack(e.Track.ResourceFile);
                Track.Play();
                return;
            }
            TrackTime = 0f;
            TrackFade = e.FadeTime;
            NextTrack = Content.LoadSoundTrack(e.Track.ResourceFile);
            
        }

        /// <summary>
        /// A null result from the content bundle is skipped silently.
        /// </summary>
        private void PlaySoundEffect(object sender, SoundEffectArgs e)
        {
            var effect = Content.LoadSoundEffect(e.Effect.ResourceFile);
            if(effect != null)
                effect.Play(e.Looped);
        }

        /// <summary>
        /// Reloads the current Scene in place, which must be non-null. It renders the camera, shows
        /// the splash, renders the GUI at once and queues the rest. Unlike the public overload it
        /// releases no content and leaves Scene unchanged.
        /// </summary>
        private void LoadScene(bool riseEvent)
        {
            GameScene gameScene;


            {
                Scene.SetAsCurrent();
                Scene.Visible = true;
                Render(Scene.Camera);
                ScriptMachine = new ScriptMachine();
                _scriptMachineDone = false;
                gameScene = Scene as GameScene;
                SplashScene splash = null;
                if (gameScene != null)
                {
                    splash = gameScene.Splash;
                    if (splash != null)
                    {
                        splash.Visible = true;
                        foreach (var layer in splash.Layers)
                        {
                            RenderLayer(layer);
                        }
                        if (splash.Initialized != null)
                        {
                            splash.Initialized.Rise(splash);
                        }

                    }
                }

                ReloadGuiPrototype();
                if (splash != null)
                    if (splash.Start != null)
                        ScriptMachine.Commands.Add(new NativeAsyncCommand(() => splash.Start.Rise(splash)));
                // Only render resources tied to PrevScene are removed; the previous scene's GUI is
                // not included.
                ScriptMachine.Commands.Add(new NativeCommand(() => _renderersManager.RemoveAllRenderResources(o => o.ActualScene == PrevScene)));

                ScriptMachine.Commands.Add(new RenderObjectCommand(this));

                if (splash != null)
                    if (splash.Finish != null)
                        ScriptMachine.Commands.Add(new NativeAsyncCommand(() => splash.Finish.Rise(splash)));
                ScriptMachine.Commands.Add(new NativeCommand(() =>
                    {
                        if (splash != null)
                        {
                            splash.Visible = false;
                        }
                    }));
            }

            // SceneLoaded is queued after the splash is hidden, but the GUI's Initialized is
            // raised right away, before any queued command runs.
            if (riseEvent)
            {
                ScriptMachine.Commands.Add(new NativeCommand(OnSceneLoaded));
                if (Scene is GameScene)
                {
                    gameScene = Scene as GameScene;

                    if (gameScene.Gui != null)
                        if (gameScene.Gui.Initialized != null)
                        {
                            gameScene.Gui.Initialized.Rise(gameScene.Gui);
                        }
                }
            }
        }

        /// <summary>
        /// Runs ObjectLoad and Render again over every GUI layer. Each run gives optimized objects
        /// new Transforms slots.
        /// </summary>
        public void ReloadGuiPrototype()
        {
            if (Scene is GameScene)
            {
                var gameScene = Scene as GameScene;

                if (gameScene.Gui != null)

                    foreach (var layer in gameScene.Gui.Layers)
                    {
                        RenderLayer(layer);
                    }
            }
        }

        /// <summary>
        /// Removes render resources with a null filter rather than a scene filter, then renders the
        /// camera, the scene layers and the GUI. Scene must be non-null.
        /// </summary>
        public void ReloadScene()
        {
            _renderersManager.RemoveAllRenderResources(null);
            Render(Scene.Camera);
            foreach (var layer in Scene.Layers)
            {
                RenderLayer(layer);
            }
            ReloadGuiPrototype();
        }

        /// <summary>
        /// Any scene change event triggers a full reload.
        /// </summary>
        private void SceneChanged(object sender, ChangeObjectEventArgs<BasicScene> changeObjectEventArgs)
        {
            ReloadScene();
        }



        /// <summary>
        /// Raised only from the LoadScene(bool) overload, and only when riseEvent is true.
        /// </summary>
        public event EventHandler SceneLoaded;

        protected virtual void OnSceneLoaded()
        {
            // Copying the handler first means an unsubscribe between the check and the call cannot
            // lead to invoking null.
            var handler = SceneLoaded;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #region
        /// <summary>
        /// Maps the motion type to the control's event. None, or any other type, gives null.
        /// </summary>
        public EventMotion GetEvent(VisualControl control, MotionType type)
        {

            if (control == null) return null;
            EventMotion res = null;
            switch (type)
            {
                case MotionType.Down:
                    res = control.Down;
                    break;
                case MotionType.Up:
                    res = control.Up;
                    break;
                case MotionType.Hover:
                    res = control.Hover;
                    break;
                case MotionType.Move:
                    res = control.Move;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Dispatches to the control's matching Rise method. Other motion types do nothing.
        /// </summary>
        public void RiseEvent(VisualControl control, MotionType type, Vector positionWindow, Vector positionScene, Vector positionObject)
        {
            if (control == null) return;
            switch (type)
            {
                case MotionType.Down:
                    control.RiseDown(positionWindow, positionScene, positionObject);
                    break;
                case MotionType.Up:
                    control.RiseUp(positionWindow, positionScene, positionObject);
                    break;
                case MotionType.Hover:
                    control.RiseHover(positionWindow, positionScene, positionObject);
                    break;
                case MotionType.Move:
                    control.RiseMove(positionWindow, positionScene, positionObject);
                    break;
            }
        }

        /// <summary>
        /// Controls with no event for this motion type are passed over.
        /// </summary>
        public void StopMotion(MotionType type)
        {
            // With no current scene nothing is stopped.
            if (Scene == null) return;
            foreach (var control in Scene.Controls)
            {
                var eventMotion = GetEvent(control, type);
                if (eventMotion != null)
                    eventMotion.StopRising();
            }
        }

        /// <summary>
        /// Controls that were hit by the previous Hover or Move. Motion compares them with the
        /// current hits to raise EndHover and EndMove on controls that are no longer hit.
        /// </summary>
        private List<VisualControl> _lastHovered = new List<VisualControl>();
        private List<VisualControl> _lastMoved = new List<VisualControl>();

        /// <summary>
        /// Draggable is set on Down in play mode and cleared on Up by MotionDrag. LastDraggable is
        /// the last control whose Drag event was raised, and the Compleate callback reads it.
        /// </summary>
        public VisualControl LastDraggable;
        public VisualControl Draggable;

        /// <summary>
        /// Window position and control position captured on Down. The control position is also
        /// where a rejected drop snaps back to.
        /// </summary>
        private Vector _startDragPosition;
        private Vector _startDraggablePosition;


        /// <summary>
        /// Requires Draggable to be non-null. Both the current and the start window points take the
        /// depth of the control's projected position, so unprojecting gives scene points at the
        /// control's depth. The control moves by their difference, added to its starting position.
        /// </summary>
        public void MotionDrag(CameraBase camera, Vector positionWindow, MotionType type)
        {
            var sceneDif = camera.SceneToViewPort(Draggable.Transform.Position);
            positionWindow.Z = sceneDif.Z;
            _startDraggablePosition.Z = Draggable.Transform.Position.Z;
            this._startDragPosition.Z = camera.SceneToViewPort(Draggable.Transform.Position).Z;
            var currentPoint = camera.ViewPortToScene(positionWindow);
            var dragPoint = camera.ViewPortToScene(_startDragPosition);
            if (type == MotionType.Move)
            {
                // If the control started at (100,50) and the pointer moved (20,-10) in scene
                // units, point is (120,40). With DragRestriction and DragToX 110, X is clamped to
                // 110. The From bounds are applied before the To bounds, so To wins if they
                // overlap.
                var point = this._startDraggablePosition + currentPoint - dragPoint;
                if (Draggable.DragRestriction)
                {
                    if (point.X < Draggable.DragFromX)
                        point.X = Draggable.DragFromX;
                    if (point.Y < Draggable.DragFromY)
                        point.Y = Draggable.DragFromY;
                    if (point.X > Draggable.DragToX)
                        point.X = Draggable.DragToX;
                    if (point.Y > Draggable.DragToY)
                        point.Y = Draggable.DragToY;
                }
                Draggable.Transform.Position = point;
                Draggable.RiseChanged();
            }
            if (type == MotionType.Up)
            {
                // With no receivers every drop is accepted. Otherwise at least one receiver, found
                // by name, must collide with the control, and both colliders are refreshed before
                // each test.
                var dropAccepted = true;
            
                if (Draggable.DragReceivers.Count  > 0)
                {
                    dropAccepted = false;

                    foreach (DragReceiver receiver in 
                        Draggable.DragReceivers)
                    {
                        var receiverObject = Scene.FindObjectByName(receiver.ObjectName);
                        this.Draggable.UpdateCollider();
                        receiverObject.UpdateCollider();
                        if (this.Draggable.Collider.HasCollision(receiverObject.Collider))
                        {
                            dropAccepted = true;
                        }
                    }
                }
            
                // A rejected drop animates back over 0.2 only if BackAfterDrag is set.
                if (!dropAccepted)
                {
                    if (this.Draggable.BackAfterDrag)
                    {
                        Draggable.TranslateAnimation.SetTranslate(_startDraggablePosition, 0.2f);
                        Draggable.TranslateAnimation.StartAsync();
                    }
                }
                else
                {
                    // An accepted drop raises Drag with the point in the control's local space.
                    // When Drag completes, a Result that is not true sends the control back. The
                    // callback reads LastDraggable and _startDraggablePosition when it runs, not
                    // when it is set. An accepted drop with no Drag handler leaves the control
                    // where it was dropped.
                    if(Draggable.Drag != null )
                    {
                    
                        var relativePoint = currentPoint * Draggable.Transform.ToMatrix().Inverse();
                        Draggable.Drag.Compleate = (sender, args) =>
                            {
                                var res = false;
                                if (LastDraggable.Drag.Result != null && LastDraggable.Drag.Result is bool)
                                    res = (bool) LastDraggable.Drag.Result;
                                if (!res)
                                    if (LastDraggable.BackAfterDrag)
                                    {
                                        LastDraggable.TranslateAnimation.SetTranslate(_startDraggablePosition, 0.2f);
                                        LastDraggable.TranslateAnimation.StartAsync();
                                    }
                            };
                        

                        LastDraggable = Draggable;
                        Draggable.Drag.Rise(Draggable, positionWindow, currentPoint, relativePoint);
                        Draggable.RiseChanged();
                    }
                }
                // Cleared on every Up, whether or not the drop was accepted.
                Draggable = null;
            }
        }

        /// <summary>
        /// Entry point for pointer input at a window position: it hit-tests controls, raises their
        /// motion events, starts drags and ends hover and move states.
        /// </summary>
        public void Motion(CameraBase camera, Vector positionWindow, MotionType type)
        {
            if (type == MotionType.None)
                return;
            if (camera == null) return;
            if (Scene == null) return;
            var list = new List<VisualControl>();
            var moveList = new List<VisualControl>();

            // Hits are walked in the picker's order. Visible interactive controls are kept up to
            // and including the first one that is not PassThrough. For hits [A passthrough, B
            // solid, C], only A and B get events.
            var controlsHash = PickObjects(camera, positionWindow);


            var controls = controlsHash.Where(o => o is VisualControl).Select(o => o as VisualControl).ToArray();

            var hitControls = new List<VisualControl>();

            foreach (var control in controls)
            {
                if ((control.IsVisible) && (control.IsInteractive))
                {
                    hitControls.Add(control);
                    if (!control.PassThrough)
                    {
                        break;
                    }
                }
            }

            // During a drag in play mode every motion goes to MotionDrag. No control events are
            // raised and the hover and move lists stay as they were.
            if (Package.PlayMode && Draggable != null)
            {
                MotionDrag(camera, positionWindow, type);
                return;
            }

            controls = hitControls.ToArray();


            // The window point takes the depth of the scene origin before it is unprojected to
            // scene space.
            positionWindow.Z = camera.SceneToViewPort(Vector.Empty).Z;

            var currentPoint = camera.ViewPortToScene(positionWindow);

            foreach (VisualControl control in controls)
            {
                if ((control.IsInteractive) && (control.IsVisible))
                {
                    // The inverse of the control's transform turns the scene point into the
                    // control's local coordinates.
                    var relativePoint = currentPoint * control.Transform.ToMatrix().Inverse();
                    var eventMotion = this.GetEvent(control, type);


                    // Hit controls are tracked even without a handler, so end events follow the
                    // hit state and not which handlers exist.
                    if (type == MotionType.Hover)
                    {
                        list.Add(control);
                    }

                    if (type == MotionType.Move)
                    {
                        moveList.Add(control);
                    }
                    if (eventMotion != null)
                    {
                        RiseEvent(control, type, positionWindow, currentPoint, relativePoint);
                    }
                    
                    // On Down in play mode, the first hit control that is draggable, or that has a
                    // draggable VisualControl ancestor, starts the drag. Later controls see
                    // Draggable already set and are skipped.
                    if (Package.PlayMode)
                    {
                        if (type == MotionType.Down)
                            if (Draggable == null)
                            {
                                for (var iterControl = control; iterControl != null; iterControl = iterControl.GetParent<VisualControl>())
                                {
                                    if (iterControl.Draggable)
                                    {
                                        Draggable = iterControl;
                                        _startDragPosition = positionWindow;
                                        _startDraggablePosition = Draggable.Transform.Position;
                                        break;
                                    }
                                }
                            }
                    }

                }
            }
            // Controls hovered last time but not now get EndHover if they have a handler, and the
            // hover list is replaced.
            if (type == MotionType.Hover)
            {
                foreach (var control in _lastHovered)
                {
                    if (!list.Contains(control))
                    {
                        if (control.EndHover != null)
                        {
                            var relativePoint = currentPoint * control.Transform.ToMatrix().Inverse();
                            control.RiseEndHover(positionWindow, currentPoint, relativePoint);
                        }
                    }
                }
                _lastHovered = list;
            }
            // Move-end is sent on both Move and Up, so lifting a finger ends moves on all tracked
            // controls that have an EndMove handler.
            if (type == MotionType.Move || type == MotionType.Up)
            {
                foreach (var control in _lastMoved)
                {
                    if (!moveList.Contains(control))
                    {
                        if (control.EndMove != null)
                        {
                            var relativePoint = currentPoint * control.Transform.ToMatrix().Inverse();
                            control.RiseEndMove(positionWindow, currentPoint, relativePoint);
                        }
                    }
                }
                // moveList is filled only for Move, so after Up this list is empty and tracking
                // starts fresh.
                _lastMoved = moveList;
            }
        }

        /// <summary>
        /// Builds a perspective camera from the package's current scene, which is not necessarily
        /// Scene. Position and field of view are copied, rotation is negated, and Z is the negated
        /// mean of the X and Y scale, so scale (2,4) gives Z -3. The result is null without a
        /// package or current scene.
        /// </summary>
        public CameraPerspective GetSceneCamera()
        {
            if (Package == null)
                return null;
            if (Package.CurrentScene == null)
                return null;
            var result = new CameraPerspective()
                {
                    Position = Package.CurrentScene.Camera.Transform.Position,
                    Fov = Package.CurrentScene.Camera.Fov,
                    ZRotation = -Package.CurrentScene.Camera.Transform.Rotation,
                    Z = -(Package.CurrentScene.Camera.Transform.Scale.X + Package.CurrentScene.Camera.Transform.Scale.Y)*0.5f
                };
            return result;
        }

        public ObjectContainer GetContainer(GraphicsManager manager, BasicObject o)
        {
            return this._renderersManager.GetContainer(manager, o);
        }

        #endregion
        private void VisualObjectRemoved(object sender, ChangeObjectEventArgs<VisualObject> e)
        {
            _renderersManager.RemoveRenderResources(e.Value);
        }

        /// <summary>
        /// Unlike Render, this does not recurse into children. It also takes the model off its
        /// scene's update list.
        /// </summary>
        public void ClearRender(VisualObject model)
        {
            _renderersManager.RemoveRenderResources(model);
            if (model.Scene != null)
                model.Scene.RemoveUpdateObject(model);
        }

        /// <summary>
        /// The model's Scene must be non-null. An adapter is created only for IAdaptive models
        /// whose exact type is registered and that have none yet. An optimized transform is written
        /// into the slot that ObjectLoad allocated, and then the model and all its children are
        /// rendered.
        /// </summary>
        public void Render(VisualObject model)
        {
            model.Scene.ObjectsChanged++;
            var adaptive = model as IAdaptive;
            if (adaptive != null)
            {
                var adapter = adaptive.GetAdapter();
                if (adapter == null)
                {
                    Type modelType = model.GetType();
                    if (this._typeToAdapter.ContainsKey(modelType))
                    {
                        Type adapterType = this._typeToAdapter[modelType];
                        var newAdapter = (ISceneManagerAdapter)Activator.CreateInstance(adapterType);
                        newAdapter.SceneManager = this;
                        adaptive.SetAdapter(newAdapter);
                    }
                }
            }



            if (model.OptimizeTransform)
            {
                Transforms[model.TransformIndex] = model.GetFullTransform(true);
            }
            _renderersManager.Render(model, Content, true);
            foreach (VisualObject child in model.Childs)
            {
                Render(child);
            }
        }

        /// <summary>
        /// Both Added and Changed events from the delegate lead here and render the object again.
        /// </summary>
        private void VisualObjectChanged(object sender, ChangeObjectEventArgs<VisualObject> e)
        {
            Render(e.Value);
        }


        private void LayerChange(object sender, ChangeObjectEventArgs<Layer> e)
        {
            RenderLayer(e.Value);
        }

        private void LayerRemoved(object sender, ChangeObjectEventArgs<Layer> e)
        {
            RemoveLayerRenderResources(e.Value);
        }

        /// <summary>
        /// Walks child layers depth-first before the layer's own objects. Only direct objects are
        /// passed, and their children are not visited here.
        /// </summary>
        public void RemoveLayerRenderResources(Layer layer)
        {
            foreach (var child in layer.Layers)
            {
                RemoveLayerRenderResources(child);
            }
            foreach (var o in layer.Objects)
            {
                _renderersManager.RemoveRenderResources(o);
            }
        }
        public void UpdateLayerObjects(Layer layer, float delta)
        {
            layer.Update(delta);
        }

        public void StartLayerObjects(Layer layer)
        {
        }

        /// <summary>
        /// Walks the layer tree depth-first, calling StartLayerObjects on each layer before its
        /// children.
        /// </summary>
        public void StartLayer(Layer layer)
        {
            StartLayerObjects(layer);
            foreach (var child in layer.Layers)
            {
                StartLayer(child);
            }
        }

        /// <summary>
        /// Updates only the given layer through Layer.Update and does not walk child layers itself.
        /// </summary>
        public void UpdateLayer(Layer layer, float delta)
        {
            UpdateLayerObjects(layer, delta);
        }

        /// <summary>
        /// The list lives in GraphicsManager. LoadScene clears it, ObjectLoad appends to it, and
        /// Render and Retransform write into it.
        /// </summary>
        public List<Matrix> Transforms
        {
            get { return _graphicsManager.Transforms; }
        }

        /// <summary>
        /// An optimized object gets the next slot at the end of the list: with 3 entries its
        /// TransformIndex becomes 3. Loading the same object again allocates a new slot. Each
        /// SoundComponent gets a new instance each time.
        /// </summary>
        public void ObjectLoad(VisualObject obj)
        {
            obj.Load();
            if (obj.OptimizeTransform)
            {
                obj.TransformIndex = Transforms.Count;
                Transforms.Add(obj.GetFullTransform(true));
            }
            foreach (var component in obj.Components)
            {
                var sound = component as SoundComponent;
                if (sound != null)
                {
                    var effect = Content.LoadSoundEffect(sound.SoundEffect.ResourceFile);
                    var inst = effect.CreateInstance();
                    sound.SetSoundEffectInstance(inst);

                }
            }

            // A child keeps any parent it already has and gets obj only when its Parent is null.
            // Loading recurses into all children.
            foreach (var i in obj.Childs)
            {
                if (i.Parent == null)
                    i.Parent = obj;
                ObjectLoad(i);
            }
        }

        /// <summary>
        /// Child layers render before the layer's own objects. Objects without a layer get this
        /// one, and each is loaded before it is rendered, so its transform slot exists when Render
        /// writes to it.
        /// </summary>
        public void RenderLayer(Layer layer)
        {
            foreach (var child in layer.Layers)
            {
                RenderLayer(child);
            }
            foreach (var o in layer.Objects)
            {
                if (o.Layer == null)
                    o.Layer = layer;
                ObjectLoad(o);
                Render(o);
            }
        }

        public void UnloadScene()
        {
        }

        /// <summary>
        /// Picks with zero-size bounds at the position and keeps the picker's order. Items are cast
        /// to VisualObject and locked ones are dropped.
        /// </summary>
        public BasicObject[] PickObjects(CameraBase camera, Vector position)
        {
            IRenderItem[] controlsHash = _renderersManager.Picker.PickFromGeometryTree(camera, new Bounds(position, position));
            return controlsHash.Select(e => e as VisualObject).Where(e => !e.IsLocked).Select(e => e).ToArray();
        }

        #region
        /// <summary>
        /// Set only inside the main load command queued by LoadScene(BasicScene).
        /// </summary>
        public BasicScene Scene { get; private set; }
        
        public ContentBundle Content { get; private set; }
        #endregion

        #region ViewPort
        /// <summary>
        /// The setters push the size to the current Scene only. The GUI gets it when LoadScene
        /// deserializes the scene's layers.
        /// </summary>
        public int ViewPortWidth
        {
            get { return _viewPortWidth; }
            set
            {
                _viewPortWidth = value;
                if (Scene != null)
                {
                    Scene.ViewPortWidth = value;
                }
            }
        }

        public int ViewPortHeight
        {
            get { return _viewPortHeight; }
            set
            {
                _viewPortHeight = value;
                if (Scene != null)
                {
                    Scene.ViewPortHeight = value;
                }
            }
        }
        #endregion

    }
}
