/*
 * Builds the managers an editing session works with and persists package variables to a
 * "variables.pkg" file in the Android app's data directory. The static constructor installs an
 * EditorPlatform and registers types once before any instance exists. The instance constructor
 * makes one GraphicsManager shared by the renderers and scene managers, and a delegate that routes
 * package variable saves and loads to this class. LoadPackage attaches that delegate, fills the
 * package's variables from disk and then records local state. The static Context must be assigned
 * before LoadPackage or SaveVariables run, since both read the data directory through it.
 */
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Utilities;
using System.IO;

namespace Branonia.Framework.Objects
{
    public class BranoniaContext
    {
        /// <summary>
        /// Android context used only to find the app's data directory; LoadVariables and
        /// SaveVariables read it on every call.
        /// </summary>
        public static Context Context;

        public static IPlatform Platform { get; set; }

        public DataPackage Package { get; private set; }


        /// <summary>
        /// One instance is handed to both RenderersManager and SceneManager, so both work against
        /// the same graphics state.
        /// </summary>
        readonly GraphicsManager _graphicsManager = new GraphicsManager();


        public SceneManager SceneManager { get; private set; }

        public RenderersManager RenderersManager { get; private set; }

        public string ContentFolder { get; private set; }

        public DataPackageDelegate Delegate { get; private set; }

        public GraphicsManager GraphicsManager
        {
            get { return _graphicsManager; }
        }

        /// <summary>
        /// Guards RegisterTypes so TypesRegistrator.Register runs at most once per process, whether
        /// reached from the static constructor or from an explicit call.
        /// </summary>
        static bool _registered;

        static BranoniaContext()
        {
            _registered = false;
            // Platform is the default here but has a public setter, so a host can replace it
            // later.
            Platform = new EditorPlatform();
            RegisterTypes();
        }


        public static void RegisterTypes()
        {
            if (_registered)
            {
                return;
            }

            TypesRegistrator.Register();
            _registered = true;

        }

        public BranoniaContext(string contentPath)
        {
            ContentFolder = contentPath;
            // RenderersManager is built first because SceneManager takes it as a constructor
            // argument.
            RenderersManager = new RenderersManager(_graphicsManager);
            SceneManager = new SceneManager(RenderersManager, _graphicsManager, contentPath);

            Delegate = new DataPackageDelegate
            {
                SaveVariables = SaveVariables,
                LoadVariables = LoadVariables
            };
        }

        /// <summary>
        /// A missing file yields an empty list. A deserialized value that is not a
        /// List&lt;Variable&gt; leaves Items as it was. Any exception, including a null Context, is
        /// logged and swallowed, so a load failure never reaches the caller.
        /// </summary>
        void LoadVariables(object sender, ChangeObjectEventArgs<Variables> e)
        {
            try
            {

                var packageManager = Context.PackageManager;
                var mainApplicationInfo = packageManager.GetPackageInfo(Context.PackageName, (PackageInfoFlags)0).ApplicationInfo;
                var path = Path.Combine(mainApplicationInfo.DataDir, "variables.pkg");
                if (!File.Exists(path))
                {
                    e.Value.Items = new System.Collections.Generic.List<Variable>();
                    return;
                }

                using (
                    var stream = File.OpenRead(path))
                {
                    var variables = BranoniaSerializer.Instance.Deserialize(stream, false) as System.Collections.Generic.List<Variable>;
                    if (variables != null)
                    {
                        e.Value.Items = variables;
                    }
                }

            }
            catch (System.Exception ex)
            {
                Log.Instance.Exception(ex);
            }
        }

        /// <summary>
        /// File.Create overwrites any earlier file. Unlike LoadVariables there is no catch, so I/O
        /// and serialization errors reach the caller.
        /// </summary>
        public void SaveVariables(object sender, ChangeObjectEventArgs<Variables> e)
        {
            var packageManager = Context.PackageManager;
            var mainApplicationInfo = packageManager.GetPackageInfo(Context.PackageName, (PackageInfoFlags)0).ApplicationInfo;

            using (var stream = File.Create(Path.Combine(mainApplicationInfo.DataDir, "variables.pkg")))
            {
                BranoniaSerializer.Instance.Serialize(e.Value.Items, stream);
            }
        }

        /// <summary>
        /// Order matters: the delegate is set before variables load, and SaveLocalState runs last,
        /// after Package.Variables has been filled from disk.
        /// </summary>
        public void LoadPackage(DataPackage package)
        {
            Package = package;
            Package.SetDelegate(Delegate);
            Package.EnableHighlighting = true;
            LoadVariables(null, new ChangeObjectEventArgs<Variables>(Package, Package, Package.Variables));
            Package.SaveLocalState();
        }
    }
}
