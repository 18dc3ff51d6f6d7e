/*
 * Gathers the helper objects that scripts call, and gives them lookups that throw ScriptException
 * instead of returning null. Each helper gets a back-reference to this facade and reaches scenes,
 * objects, components and resources through it. Package is assigned before the helpers are built,
 * so it is already set if a helper reads it while being constructed. Object and layer lookups go
 * through Scene, which is ScriptScene when that is set and otherwise the package's current scene.
 * Scene and resource lookups search the whole package and so do not depend on a current scene.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class ScriptFacade
    {
        /// <summary>
        /// When non-null, this scene overrides Package.CurrentScene for every object and layer
        /// lookup made through Scene.
        /// </summary>
        public BasicScene ScriptScene;

        public BasicScene Scene { get { return ScriptScene ?? Package.CurrentScene; } }

        public ScriptFacade(DataPackage package)
        {
            Package = package;

            Script = new Script(this);
            Game = new Game(this);
            Entity = new Entity(this);
            TransformAnimation = new TransformAnimation(this);
            SpriteAnimation = new SpriteAnimation(this);
            SkeletalAnimation = new SkeletalAnimation(this);
            Music = new Music(this);
            Sound = new Sound(this);
            Variable = new Variable(this);
            ScriptMath = new ScriptMath(this);
            ScriptText = new Text(this);
            Animation = new Animation(this);
            Billing = new Billing(this);
        }

        public Script Script { get; private set; }

        public Game Game { get; private set; }

        public Entity Entity { get; private set; }

        public Music Music { get; private set; }

        public TransformAnimation TransformAnimation { get; private set; }

        public SpriteAnimation SpriteAnimation { get; private set; }

        public SkeletalAnimation SkeletalAnimation { get; private set; }

        public Sound Sound { get; private set; }

        public Variable Variable { get; private set; }

        public ScriptMath ScriptMath { get; private set; }

        public Text ScriptText { get; private set; }

        public Animation Animation { get; private set; }

        public Billing Billing { get; private set; }

        public DataPackage Package { get; private set; }

        /// <summary>
        /// Fails with ScriptException in two separate cases: no scene is available at all, or the
        /// scene has no layer at that path.
        /// </summary>
        public Layer GetLayer(string layerPath)
        {
            if (Scene == null)
            {
                throw new ScriptException(string.Format("CurrentScene is null, could not find layer {0}", layerPath));
            }

            var result = Scene.FindLayerByPath(layerPath);
            if (result == null)
            {
                throw new ScriptException(string.Format("Could not find layer {0}", layerPath));
            }

            return result;
        }

        /// <summary>
        /// Searches the package rather than Scene, so it works even when no scene is current or
        /// ScriptScene is null.
        /// </summary>
        public BasicScene GetScene(string sceneName)
        {
            var scene = Package.FindSceneByName(sceneName);
            if (scene == null)
            {
                throw new ScriptException(string.Format("Could not find scene {0}", sceneName));
            }

            return scene;
        }

        /// <summary>
        /// The untyped counterpart of GetObject&lt;T&gt;; it throws only when the name is missing,
        /// whatever the object's type.
        /// </summary>
        public VisualObject GetObject(string objectName)
        {
            if (Scene == null)
            {
                throw new ScriptException(string.Format("CurrentScene is null, could not find object {0}", objectName));
            }

            var result = Scene.FindObjectByName(objectName);
            if (result == null)
            {
                throw new ScriptException(string.Format("Could not find object {0}", objectName));
            }

            return result;
        }

        /// <summary>
        /// Wraps the package lookup so a missing resource, or one of another type, becomes a
        /// ScriptException naming both the path and the full type name.
        /// </summary>
        public T FindResourceByPath<T>(string path) where T : Resource
        {
            var result = Package.FindResourceByPath<T>(path);
            if (result == null)
            {
                throw new ScriptException(string.Format("Could not find resource {0} of type {1}", path,
                    typeof (T).FullName));
            }

            return result;
        }

        /// <summary>
        /// Searches only the given object's components. The error message includes the object's
        /// name to tell apart components with the same name on different objects.
        /// </summary>
        public T FindComponent<T>(BasicSceneObject o, string componentName)
            where T : ObjectComponent
        {
            var result = o.FindComponent<T>(componentName);

            if (result == null)
            {
                throw new ScriptException(string.Format("Could not find component {0} of type {1} in object {2}",
                    componentName, typeof (T).FullName, o.Name));
            }

            return result;
        }

        /// <summary>
        /// An object that exists but is not a T is reported the same way as a missing one, because
        /// the as-cast turns it into null.
        /// </summary>
        public T GetObject<T>(string objectName) where T : VisualObject
        {
            if (Scene == null)
            {
                throw new ScriptException(string.Format("CurrentScene is null, could not find object {0}", objectName));
            }

            var result = Scene.FindObjectByName(objectName) as T;
            if (result == null)
            {
                throw new ScriptException(string.Format("Could not find object {0} of type {1}", objectName,
                    typeof (T).FullName));
            }

            return result;
        }
    }
}
