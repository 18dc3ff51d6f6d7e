/*
 * Holds a game project: three scene lists (splash, GUI and game), a resource tree, named
 * variables, a sound player, and a script engine bound to a script facade. The Add and Remove
 * scene methods pass through RiseEvents, so the handlers on Delegate are told about each change
 * both before and after the list is edited. Delegate falls back to one shared default when none
 * was set, so every notification path can read it without a null check. Traversals walk scenes,
 * then layers, then objects and their children, and the order of scene kinds differs between
 * methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.ScriptFunctions;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects.Models {
    public class DataPackage : BasicObject {
        /// <summary>
        /// Shared by every package that has no delegate of its own; Delegate returns it in place of
        /// null.
        /// </summary>
        private static readonly DataPackageDelegate _defaultDelegate = new DataPackageDelegate();

        public List<SplashScene> SplashScenes = new List<SplashScene>();
        public List<GuiScene> GuiScenes = new List<GuiScene>();
        public List<GameScene> Scenes = new List<GameScene>();
        public ResourceFolder Resources = new ResourceFolder();
        public Variables Variables = new Variables();

        /// <summary>
        /// Set only through SetDelegate and may be null, in which case Delegate supplies the shared
        /// default.
        /// </summary>
        private DataPackageDelegate _delegate;

        /// <summary>
        /// Written only by the CurrentScene setter, so every change passes its equality check and
        /// raises CurrentSceneChanged.
        /// </summary>
        private BasicScene _currentScene;

        private readonly SoundPlayer _soundPlayer;

        private BranoniaScript _script;

        private readonly ScriptFacade _scriptFacade;

        public bool PlayMode;

        /// <summary>
        /// The facade must exist before RenewScript runs, because RenewScript reads each of its
        /// members to bind them into the new script.
        /// </summary>
        public DataPackage() : base("DataPackage") {
            _soundPlayer = new SoundPlayer(this);
            _scriptFacade = new ScriptFacade(this);
            EnableHighlighting = true;
            RenewScript();
        }

        /// <summary>
        /// Returns a new list with splash scenes first, then GUI scenes, then game scenes; editing
        /// this list does not change the package's own lists.
        /// </summary>
        public List<BasicScene> GetAllScenes() {
            var scenes = new List<BasicScene>();
            scenes.AddRange(SplashScenes);
            scenes.AddRange(GuiScenes);
            scenes.AddRange(Scenes);
            return scenes;
        }

        /// <summary>
        /// Visits game, GUI and splash scenes in that order, each scene doing its own walk, and the
        /// resource tree last; this is the reverse of the scene order in GetAllScenes.
        /// </summary>
        public void Foreach(Action<BasicObject> action) {
            foreach (GameScene scene in Scenes) {
                scene.Foreach(action);
            }
            foreach (GuiScene scene in GuiScenes) {
                scene.Foreach(action);
            }
            foreach (SplashScene scene in SplashScenes) {
                scene.Foreach(action);
            }
            Resources.Foreach(action);
        }

        /// <summary>
        /// Walks the resource folder tree, unlike GetResources, which asks each scene for its
        /// resources.
        /// </summary>
        public List<Resource> GetAllResources() {
            var list = new List<Resource>();
            Resources.AddResources(list);
            return list;
        }

        public Resource FindResourceByFileName(string id) {
            return Resources.FindResourceByFileName(id);
        }

        /// <summary>
        /// Resolves a path one name segment at a time, starting at the root Resources folder, and
        /// accepts either slash. Example: "Sprites\Hero/idle.png" becomes "Sprites/Hero/idle.png"
        /// and splits into three segments. The lookup enters the first child named Sprites, then
        /// its first child named Hero, then returns the child named idle.png if it is a T. Returns
        /// null for a null or empty path or when any step fails.
        /// </summary>
        public T FindResourceByPath<T>(string path) where T : Resource {
            if (string.IsNullOrEmpty(path)) {
                return null;
            }
            path = path.Replace('\\', '/');
            var split = path.Split('/');
            if (split.Length == 0) {
                return null;
            }
            Resource resource = Resources;
            // Every segment except the last must name a folder or compound. Only the first child
            // with a matching name is taken, and its type is not checked, so a non-container with
            // the same name listed earlier ends the search with null.
            for (int i = 0; i < split.Length - 1; i++) {
                // The previous segment matched nothing.
                if (resource == null) {
                    return null;
                }
                var folder = resource as ResourceFolder;
                var compound = resource as ResourceCompound;

                if (folder != null) {
                    resource = folder.Resources.FirstOrDefault(r => r.Name == split[i]);
                }
                else if (compound != null) {
                    resource = compound.SubResources.FirstOrDefault(r => r.Name == split[i]);
                }
                else {
                    return null;
                }
            }
            // With a single segment the loop is skipped and the search runs in the root folder. If
            // the last intermediate segment matched nothing, resource is null here, both casts
            // fail and null is returned.
            var finalFolder = resource as ResourceFolder;
            var finalCompound = resource as ResourceCompound;
            if (finalFolder != null) {
                // Unlike the intermediate steps, the final match also requires type T, so a
                // resource with the same name but another type is skipped.
                return finalFolder.Resources.FirstOrDefault(r => r.Name == split.Last() && r is T) as T;
            }
            if (finalCompound != null) {
                return finalCompound.SubResources.FirstOrDefault(r => r.Name == split.Last() && r is T) as T;
            }
            return null;
        }

        /// <summary>
        /// Adds the object, then its children recursively, giving a depth-first pre-order list.
        /// Example: for parent P with children A and B, where A has child C, the list gets P, A, C,
        /// B.
        /// </summary>
        public void GetObjectsList(VisualObject o, List<VisualObject> list) {
            list.Add(o);
            foreach (VisualObject child in o.Childs) {
                GetObjectsList(child, list);
            }
        }

        /// <summary>
        /// A layer's own objects are listed before the objects of its nested layers.
        /// </summary>
        public void GetObjectsList(Layer layer, List<VisualObject> list) {
            foreach (VisualObject o in layer.Objects) {
                GetObjectsList(o, list);
            }
            foreach (Layer l in layer.Layers) {
                GetObjectsList(l, list);
            }
        }

        public void GetObjectsList(BasicScene s, List<VisualObject> list) {
            foreach (Layer layer in s.Layers) {
                GetObjectsList(layer, list);
            }
        }

        /// <summary>
        /// Collects every visual object across all scenes, game scenes first, then GUI, then
        /// splash; resources are not included.
        /// </summary>
        public List<VisualObject> GetObjectsList() {
            var list = new List<VisualObject>();
            foreach (GameScene scene in Scenes) {
                GetObjectsList(scene, list);
            }
            foreach (GuiScene scene in GuiScenes) {
                GetObjectsList(scene, list);
            }
            foreach (SplashScene scene in SplashScenes) {
                GetObjectsList(scene, list);
            }
            return list;
        }

        /// <summary>
        /// Searches only game scenes, so a splash or GUI scene with this name is not found.
        /// </summary>
        public GameScene FindSceneByName(string sceneName) {
            return Scenes.FirstOrDefault(s => s.Name == sceneName);
        }

        /// <summary>
        /// Replaces the script engine with a fresh one and binds each facade member under its
        /// script name. The facade itself is reused, so anything it holds carries over while the
        /// old engine is dropped. Code that kept a reference from Script still uses the old engine.
        /// </summary>
        public void RenewScript() {
            _script = new BranoniaScript();
            _script.SetObject("game", _scriptFacade.Game);
            _script.SetObject("object", _scriptFacade.Entity);
            _script.SetObject("sound", _scriptFacade.Sound);
            _script.SetObject("music", _scriptFacade.Music);
            _script.SetObject("script", _scriptFacade.Script);
            _script.SetObject("spriteanimation", _scriptFacade.SpriteAnimation);
            _script.SetObject("skeletalanimation", _scriptFacade.SkeletalAnimation);
            _script.SetObject("transformanimation", _scriptFacade.TransformAnimation);
            _script.SetObject("variable", _scriptFacade.Variable);
            _script.SetObject("math", _scriptFacade.ScriptMath);
            _script.SetObject("text", _scriptFacade.ScriptText);
            _script.SetObject("animation", _scriptFacade.Animation);
            _script.SetObject("billing", _scriptFacade.Billing);
        }

        public BranoniaScript Script {
            get { return _script; }
        }

        /// <summary>
        /// The setter does nothing when the value equals the current scene. Otherwise it stores the
        /// value first and then raises CurrentSceneChanged, so handlers already see the new scene
        /// in CurrentScene.
        /// </summary>
        public BasicScene CurrentScene {
            get { return _currentScene; }
            set {
                if (value == _currentScene) {
                    return;
                }
                // Captured before the field is overwritten so the notification can report the
                // previous scene.
                BasicScene prev = _currentScene;
                _currentScene = value;
                if (Delegate.CurrentSceneChanged != null) {
                    Delegate.CurrentSceneChanged(this, new ChangeCurrentEventArgs(this, prev, value));
                }
            }
        }

        [Browsable(true)]
        public void SetCurrentSceneSilent(BasicScene value) {
            CurrentScene = value;
        }

        [Browsable(true)]
        public void SetCurrentScene(BasicScene value) {
            if (value == CurrentScene) {
                return;
            }
            if (Delegate.CurrentSceneChange != null) {
                Delegate.CurrentSceneChange(this, new ChangeCurrentEventArgs(this, CurrentScene, value));
            }
            CurrentScene = value;
        }

        public SplashScene AddSplashScene(string sceneName) {
            // Add and AddOrRemove fire before the scene is in the list. Added and AddedOrRemoved
            // fire only after the scene has been listed and given a selected default layer, so
            // those handlers see a usable scene. AddGuiScene and AddGameScene follow the same
            // steps.
            var splashScene = new SplashScene(this, sceneName);
            RiseEvents(this, splashScene,
                                Delegate.Scene.Add,
                                Delegate.Scene.AddOrRemove);
            SplashScenes.Add(splashScene);
            var layer = new Layer(splashScene, null, "DefaultLayer");
            splashScene.Layers.Add(layer);
            splashScene.SelectedLayer = layer;
            RiseEvents(this, splashScene,
                                Delegate.Scene.Added,
                                Delegate.Scene.AddedOrRemoved);
            return splashScene;
        }

        public GuiScene AddGuiScene(string sceneName) {
            var guiScene = new GuiScene(this, sceneName);
            RiseEvents(this, guiScene,
                                Delegate.Scene.Add,
                                Delegate.Scene.AddOrRemove);
            GuiScenes.Add(guiScene);
            var layer = new Layer(guiScene, null, "DefaultLayer");
            guiScene.Layers.Add(layer);
            guiScene.SelectedLayer = layer;
            RiseEvents(this, guiScene,
                                Delegate.Scene.Added,
                                Delegate.Scene.AddedOrRemoved);
            return guiScene;
        }

        public GameScene AddGameScene(string sceneName) {
            var gameScene = new GameScene(this, sceneName);
            RiseEvents(this, gameScene,
                                Delegate.Scene.Add,
                                Delegate.Scene.AddOrRemove);
            Scenes.Add(gameScene);
            var layer = new Layer(gameScene, null, "DefaultLayer");
            gameScene.Layers.Add(layer);
            gameScene.SelectedLayer = layer;
            RiseEvents(this, gameScene,
                                Delegate.Scene.Added,
                                Delegate.Scene.AddedOrRemoved);
            return gameScene;
        }

        /// <summary>
        /// Replaces the first scene with this name in place, keeping its index, or appends the
        /// scene when none matches. Unlike the Add methods, it raises no notifications and creates
        /// no layer.
        /// </summary>
        public void AddOrReplaceScene<T>(string name, T scene, List<T> scenes) where T: BasicScene {
            var firstOrDefault = scenes.FirstOrDefault(s => s.Name == name);
            if (firstOrDefault != null) {
                int index = scenes.IndexOf(firstOrDefault);
                scenes[index] = scene;
            }
            else {
                scenes.Add(scene);
            }            
        }

        /// <summary>
        /// Picks the list by the scene's runtime type; a scene of none of the three kinds is not
        /// stored.
        /// </summary>
        public void AddOrReplaceScene(string name, BasicScene scene) {
            if (scene is GameScene) {
                AddOrReplaceScene(name, scene as GameScene, Scenes);
            }
            if (scene is GuiScene) {
                AddOrReplaceScene(name, scene as GuiScene, GuiScenes);
            }
            if (scene is SplashScene) {
                AddOrReplaceScene(name, scene as SplashScene, SplashScenes);
            }
        }

        public void RemoveSplashScene(SplashScene scene) {
            // Remove and AddOrRemove fire while the scene is still listed, and Removed and
            // AddedOrRemoved fire after it has been taken out. The same scene object is passed to
            // all four handlers.
            RiseEvents(this, scene,
                                Delegate.Scene.Remove,
                                Delegate.Scene.AddOrRemove);
            SplashScenes.Remove(scene);
            RiseEvents(this, scene,
                                Delegate.Scene.Removed,
                                Delegate.Scene.AddedOrRemoved);
        }

        public void RemoveGuiScene(GuiScene scene) {
            RiseEvents(this, scene,
                                Delegate.Scene.Remove,
                                Delegate.Scene.AddOrRemove);
            GuiScenes.Remove(scene);
            RiseEvents(this, scene,
                                Delegate.Scene.Removed,
                                Delegate.Scene.AddedOrRemoved);
        }

        public void RemoveGameScene(GameScene scene) {
            RiseEvents(this, scene, 
                                Delegate.Scene.Remove,
                                Delegate.Scene.AddOrRemove);
            Scenes.Remove(scene);
            RiseEvents(this, scene, 
                                Delegate.Scene.Removed,
                                Delegate.Scene.AddedOrRemoved);
        }

        /// <summary>
        /// Dispatches by runtime type, checking game, then GUI, then splash, and stops at the first
        /// match.
        /// </summary>
        public void RemoveScene(BasicScene scene) {
            if (scene is GameScene) {
                RemoveGameScene(scene as GameScene);
                return;
            }
            if (scene is GuiScene) {
                RemoveGuiScene(scene as GuiScene);
                return;
            }
            if (scene is SplashScene) {
                RemoveSplashScene(scene as SplashScene);
            }
        }

        /// <summary>
        /// Calls the handler, if one is set, with this package as both sender and the args'
        /// Package; the container is passed through unchanged and may be null.
        /// </summary>
        public void RiseEvent<TObject>(object container, TObject obj, ChangeHandler<TObject> eventHandler) {
            if (eventHandler != null) {
                eventHandler(this, new ChangeObjectEventArgs<TObject>(this, container, obj));
            }
        }

        /// <summary>
        /// Calls the handlers in the given order, giving each non-null one its own new args object.
        /// Null entries are skipped, so unset members of the delegate are harmless.
        /// </summary>
        public void RiseEvents<TObject>(object container, TObject obj, params ChangeHandler<TObject>[] eventHandlers) {
            foreach (var eventHandler in eventHandlers) {
                if (eventHandler != null) {
                    eventHandler(this, new ChangeObjectEventArgs<TObject>(this, container, obj));
                }
            }
        }

        /// <summary>
        /// Checks only game scenes.
        /// </summary>
        public bool Contains(string name) {
            return Scenes.Find(s => s.Name == name) != null;
        }

        public void SetDelegate(DataPackageDelegate @delegate) {
            _delegate = @delegate;
        }

        /// <summary>
        /// Never null: returns the delegate that was set or the shared default, and
        /// SetDelegate(null) restores the default.
        /// </summary>
        public DataPackageDelegate Delegate {
            get { return _delegate ?? _defaultDelegate; }
        }

        public ScriptFacade ScriptFacade {
            get { return _scriptFacade; }
        }

        [Browsable(true)]
        public SoundPlayer SoundPlayer {
            get { return _soundPlayer; }
        }

        /// <summary>
        /// The package is the root of the object tree, so it reports itself as its own package.
        /// </summary>
        public override DataPackage Package {
            get { return this; }
        }

        /// <summary>
        /// Joins each scene's resources in GetAllScenes order without removing duplicates.
        /// Resources in the folder tree that no scene reports are not included.
        /// </summary>
        public override IEnumerable<Resource> GetResources() {
            var list = new List<Resource>();
            foreach (BasicScene scene in GetAllScenes()) {
                list.AddRange(scene.GetResources());
            }
            return list;
        }

        public bool EnableHighlighting {
            get;
            set;
        }

        /// <summary>
        /// Updates the first variable with this name or appends a new one; later entries with the
        /// same name are never touched.
        /// </summary>
        public void SetVariable(string name, object value) {
            Variable variable = Variables.Items.FirstOrDefault(v => v.Name == name);
            if (variable == null) {
                variable = new Variable {Name = name, Value = value};
                Variables.Items.Add(variable);
            }
            variable.Value = value;
        }

        /// <summary>
        /// Returns null both for an unknown name and for a variable whose value is null.
        /// </summary>
        public object GetVariable(string name) {
            var variable = Variables.Items.FirstOrDefault(v => v.Name == name);
            return variable == null ? null : variable.Value;
        }

        /// <summary>
        /// Passes the Variables container with a null container to the LoadVariables handler; if no
        /// handler is set, nothing happens.
        /// </summary>
        public void LoadVariables() {
            RiseEvent(null, Variables, Delegate.LoadVariables);
        }

        public void SaveVariables() {
            RiseEvent(null, Variables, Delegate.SaveVariables);
        }

        /// <summary>
        /// Saves the state of game, then GUI, then splash scenes; resources are not asked to save.
        /// </summary>
        public override void SaveLocalState() {
            foreach (GameScene scene in Scenes) {
                scene.SaveLocalState();
            }
            foreach (GuiScene scene in GuiScenes) {
                scene.SaveLocalState();
            }
            foreach (SplashScene scene in SplashScenes) {
                scene.SaveLocalState();
            }
        }

    }
}
