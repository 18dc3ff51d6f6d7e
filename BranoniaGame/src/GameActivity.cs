/*
 * Hosts the game in an Android activity. On creation it points the framework's static platform,
 * sound, billing and resource hooks at this activity, stacks a splash view above the game window,
 * and ties a screen wake lock to the game's idle events before starting the game loop. The game
 * shows and hides the splash through ShowSplash and HideSplash. OnPause and OnResume pause or
 * resume the current scene and drop or take the wake lock. Resources come from the main expansion
 * file through ObbRandomAccessResourceProvider, which reads an entry table at the start of that
 * file and copies single entries out by offset and size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Microsoft.Xna.Framework;
using Branonia.Framework.Resources;
using Framework.Utilities.Billing.Android;
using Java.IO;
using File = Java.IO.File;
using Branonia.Framework.SoundAdapter.Android;
using Branonia.Framework.Utilities;
using Branonia.Framework.Objects;
using Exception = Java.Lang.Exception;
using ExpansionDownloader.Service;

namespace BranoniaGame
{
    /// <summary>
    /// Not exported, so broadcasts from other apps cannot reach it. A NameNotFoundException while
    /// starting the download service is printed and swallowed.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try {
                DownloaderService.StartDownloadServiceIfRequired(context, intent, typeof(ObbDownloadService));
            } catch (PackageManager.NameNotFoundException e) {
                e.PrintStackTrace();
            }
        }
    }  

    /// <summary>
    /// The listed configuration changes, including orientation and screen size, are handled by the
    /// running activity instead of restarting it.
    /// </summary>
    [Activity(Label = "Считаем!",
        Icon = "@drawable/icon",
        Theme = "@android:style/Theme.NoTitleBar.Fullscreen",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Mcc | Android.Content.PM.ConfigChanges.Mnc | Android.Content.PM.ConfigChanges.Locale | Android.Content.PM.ConfigChanges.Touchscreen | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Navigation | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.UiMode | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize | Android.Content.PM.ConfigChanges.FontScale)]
    public class GameActivity : AndroidGameActivity, IApplicationActivity
    {
        /// <summary>
        /// Static, so one game instance is shared by the activity's callbacks; OnPause and OnResume
        /// reach it through this field.
        /// </summary>
        private static BranoniaGame _game;
        private readonly Handler _startHandler = new Handler();
        IResourceProvider _resourceProvider;

        private FrameLayout _splash;

        private FrameLayout _frame;

        private PowerManager.WakeLock _wakeLock;
        
        /// <summary>
        /// True while the wake lock is not held. Lock and UnLock change it together with Acquire
        /// and Release so the two stay in step.
        /// </summary>
        private bool _wakeLockReleased = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            BillingConfigurator.ApplicationActivity = this;
            BillingConfigurator.OnException += e => Log.Instance.Exception(e);
            BillingConfigurator.PublicKey =
                "YOUR_BILLING_PUBLIC_KEY";

            // The app's private data directory serves as the billing cache folder.
            var packageInfo = PackageManager.GetPackageInfo(PackageName, 0);
            var cacheFolder = packageInfo.ApplicationInfo.DataDir;
            BillingConfigurator.CacheFolder = cacheFolder;

            var activity = this;

            // These static hooks are set before the game is constructed, so the framework objects
            // it creates find the activity, platform and resource provider already in place.
            Game.Activity = activity;
            AndroidSoundEffectInstance.Context = activity;
            BranoniaContext.Context = activity;
            BranoniaContext.Platform = new PlatformAndroid();
            Branonia.Framework.Resources.MG.Android.AndroidResourceBundle.Provider = _resourceProvider = new ObbRandomAccessResourceProvider(this);
            Branonia.Framework.Resources.MG.Android.AndroidResourceBundle.Context = activity;

            // GameActivity is set in the initializer, before Run, because the game's Draw and
            // device-reset code call back into it.
            _game = new BranoniaGame {GameActivity = this};
            _frame = new FrameLayout(this);
            _splash = new FrameLayout(this);
            _splash.SetBackgroundColor(new Android.Graphics.Color(249, 232, 16, 255));
            var imageView = new ImageView(this);
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
            imageView.SetImageResource(Resource.Drawable.splash);
            _splash.AddView(imageView);
            
            // In a FrameLayout later children draw on top, so the splash added second covers the
            // game window until HideSplash sets it to Gone.
            _frame.AddView(_game.Window);
            _frame.AddView(_splash);

            SetContentView(_frame);

            var pm = (PowerManager)GetSystemService(PowerService);
            // The wake lock is created before Run. Lock and UnLock use it, so they must not be
            // reached before this line.
            _wakeLock = pm.NewWakeLock(WakeLockFlags.ScreenBright, "BRANONIA_WAKE_LOCK");
            // The game raises these events on every update, so the flag checks keep the lock from
            // being released or acquired again when it is already in that state.
            _game.NoAction += (sender, args) =>
            {
                if (!_wakeLockReleased)
                {
                    UnLock();
                }
            };
            _game.Action += (sender, args) =>
            {
                if (_wakeLockReleased)
                {
                    Lock();
                }
            };
            _game.Run();
        }

        private bool _isSplashVisible;

        public bool IsSplashVisible()
        {
            return _isSplashVisible;
        }

        /// <summary>
        /// The flag changes at once on the calling thread, while the visibility change is posted to
        /// the UI thread, so these methods can be called from any thread.
        /// </summary>
        public void ShowSplash()
        {
            _isSplashVisible = true;
            RunOnUiThread(() => _splash.Visibility = ViewStates.Visible);
        }

        public void HideSplash()
        {
            _isSplashVisible = false;
            RunOnUiThread(() => _splash.Visibility = ViewStates.Gone);
        }

        /// <summary>
        /// Android wake locks are reference counted by default, so acquiring only when released
        /// keeps one Acquire per Release however often Lock is called.
        /// </summary>
        public void Lock()
        {
            if (_wakeLockReleased)
            {
                _wakeLock.Acquire();
            }
            _wakeLockReleased = false;
        }

        private void UnLock()
        {
            if (!_wakeLockReleased)
            {
                _wakeLock.Release();
            }
            _wakeLockReleased = true;
        }


        /// <summary>
        /// Player can still be null if the game has not initialized, so it is checked before
        /// pausing the current scene.
        /// </summary>
        protected override void OnPause()
        {            
            base.OnPause();
            if (_game.Player != null && _game.Player.Context.SceneManager.Package.CurrentScene != null)
            {
                _game.Player.Context.SceneManager.Package.CurrentScene.Pause();
            }
            UnLock();
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Resetting the idle time gives the resumed game a full idle period before NoAction
            // fires.
            _game.NoActionTime = 0;
            if (_game.Player != null && _game.Player.Context.SceneManager.Package.CurrentScene != null)
            {
                _game.Player.Context.SceneManager.Package.CurrentScene.Resume();
            }
            Lock();
        }

        /// <summary>
        /// Receives every activity result after the base class has handled it. When it is null,
        /// results are ignored here.
        /// </summary>
        public Action<int, Result, Intent> ActivityResult { get; set; }
        public Activity CatsToActivity()
        {
            return this;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (ActivityResult != null)
                ActivityResult(requestCode, resultCode, data);
        }
    }

    /// <summary>
    /// Android side of IPlatform. The game raises BackPressed when the gamepad Back button is
    /// pressed.
    /// </summary>
    public class PlatformAndroid : IPlatform
    {
        public EventHandler BackPressed { get; set; }

        public Branonia.Framework.Utilities.Platform Platform { get { return Branonia.Framework.Utilities.Platform.Android; } }
        public void OpenUrl(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            Game.Activity.StartActivity(intent);
        }

        public static EventHandler OnExit { get; set; }
        public void Exit()
        {
            // Sends the task to the background instead of finishing the activity.
            Game.Activity.MoveTaskToBack(true);
        }
    }


    /// <summary>
    /// Serves resources from the main expansion file without unpacking it; a table at the start of
    /// the file gives each entry's name, offset and size.
    /// </summary>
    class ObbRandomAccessResourceProvider : IResourceProvider
    {
        private Context _context;

        class EntryInfo
        {
            public long Position;
            public long Size;
        }

        public ObbRandomAccessResourceProvider(Context context)
        {
            _context = context;
        }

        public string GetMountPath()
        {
            return _context.ExternalCacheDir.AbsolutePath;
        }

        private string GetObbPath()
        {
            var sdcardPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            // Builds <external storage>/Android/obb/<package>/main.<versionCode>.<package>.obb, so
            // a version code of 5 gives main.5.<package>.obb.
            var path = System.IO.Path.Combine(sdcardPath, System.IO.Path.Combine("Android", System.IO.Path.Combine("obb", _context.PackageName)));
            path = System.IO.Path.Combine(path, string.Format("main.{0}.{1}.obb", _context.PackageManager.GetPackageInfo(_context.PackageName, 0).VersionCode, _context.PackageName));

            return path;
        }

        private Java.IO.RandomAccessFile _file;

        Java.IO.RandomAccessFile GetFile()
        {
            // Opened read-only on first use and kept open for all later reads.
            return _file ?? (_file = new Java.IO.RandomAccessFile(GetObbPath(), "r"));
        }

        private Dictionary<string, EntryInfo> _entriesCache;
        /// <summary>
        /// The table is read once: a 4-byte count, then count records of 256 bytes each (1 length
        /// byte, 239 name bytes, an 8-byte offset and an 8-byte size), with numbers in BitConverter
        /// byte order. A count of 3 reads 768 bytes after the count. The first call must find the
        /// file at offset 0, as it does when the file was just opened. Later calls return at once,
        /// so the seeks in the readers do not disturb the table.
        /// </summary>
        public void CreateEntriesCache(RandomAccessFile file)
        {
            if (_entriesCache == null)
            {
                _entriesCache = new Dictionary<string, EntryInfo>();

                var countBytes = new byte[4];

                file.Read(countBytes, 0, countBytes.Length);

                var count = BitConverter.ToInt32(countBytes, 0);

                var buffer = new byte[count * (1 + 239 + 8 + 8)];

                file.Read(buffer, 0, buffer.Length);

                using (var stream = new MemoryStream(buffer))
                {
                    for (var i = 0; i < count; i++)
                    {
                        var fileNameLengthBytes = new byte[1];
                        var fileNameBytes = new byte[239];
                        var positionBytes = new byte[8];
                        var sizeBytes = new byte[8];

                        stream.Read(fileNameLengthBytes, 0, fileNameLengthBytes.Length);
                        stream.Read(fileNameBytes, 0, fileNameBytes.Length);
                        stream.Read(positionBytes, 0, positionBytes.Length);
                        stream.Read(sizeBytes, 0, sizeBytes.Length);

                        // Only the first length bytes of the 239-byte name field are used and
                        // decoded as ASCII, so names are at most 239 bytes. A duplicate name makes
                        // Add throw.
                        var resultFileNameBytes = new byte[fileNameLengthBytes[0]];
                        int j;
                        for (j = 0; j < resultFileNameBytes.Length; j++)
                        {
                            resultFileNameBytes[j] = fileNameBytes[j];
                        }
                        var filename = System.Text.Encoding.ASCII.GetString(resultFileNameBytes);
                        // Offsets are absolute positions in the file and are passed straight to
                        // Seek.
                        var position = BitConverter.ToInt64(positionBytes, 0);
                        var size = BitConverter.ToInt64(sizeBytes, 0);

                        _entriesCache.Add(filename, new EntryInfo {Position = position, Size = size});
                    }
                }
            }
        }

        /// <summary>
        /// Copies one entry to a file under the external cache directory, the directory
        /// GetMountPath returns. The key is the path with backslashes turned into slashes plus the
        /// extension, so path a\b with extension png looks up a/b.png. A missing entry returns
        /// without creating a file.
        /// </summary>
        public void CacheResource(string resourceExt, string path)
        {
            var archivePath = path.Replace('\\', '/') + "." + resourceExt;

            var cachePath = _context.ExternalCacheDir.AbsolutePath;
            var cacheFile = System.IO.Path.Combine(cachePath, path + "." + resourceExt);

            var file = GetFile();
            CreateEntriesCache(file);

            EntryInfo entry;
            if (_entriesCache.ContainsKey(archivePath))
            {
                entry = _entriesCache[archivePath];
            }
            else
            {
                return;
            }

            file.Seek(entry.Position);
            using (var output = System.IO.File.Create(cacheFile))
            {
                // Copying goes in 1 MiB chunks, so a 2.5 MiB entry takes two full reads and a
                // final 0.5 MiB read. Each step subtracts the bytes actually read.
                var buffer = new byte[1024 * 1024];

                var remainingSize = entry.Size;
                while (remainingSize > 0)
                {
                    if (buffer.Length >= remainingSize)
                    {
                        var read = file.Read(buffer, 0, (int)remainingSize);
                        output.Write(buffer, 0, read);
                        remainingSize -= read;
                        continue;
                    }
                    else
                    {
                        var read = file.Read(buffer, 0, buffer.Length);
                        output.Write(buffer, 0, read);
                        remainingSize -= read;
                        continue;
                    }
                }
            }
        }


        public bool ExistsObb()
        {
            var filepath = GetObbPath();
            return System.IO.File.Exists(filepath);
        }

        /// <summary>
        /// The expansion file is read in place and nothing is mounted: the callback gets true at
        /// once and the method returns true.
        /// </summary>
        public bool MountIfNeed(Action<bool> callback)
        {
            callback(true);
            return true;
        }

        /// <summary>
        /// Unlike CacheResource, the key is the normalized path alone with no extension appended,
        /// so callers pass the full archive name. A missing entry returns null; otherwise the whole
        /// entry is copied into memory.
        /// </summary>
        public System.IO.Stream OpenResource(string resourceExt, string path)
        {
            var archivePath = path.Replace('\\', '/');

            var file = GetFile();
            CreateEntriesCache(file);

            EntryInfo entry;
            if (_entriesCache.ContainsKey(archivePath))
            {
                entry = _entriesCache[archivePath];
            }
            else
            {
                return null;
            }

            file.Seek(entry.Position);
            var memoryStream = new MemoryStream();

            var buffer = new byte[1024 * 1024];

            var remainingSize = entry.Size;
            while (remainingSize > 0)
            {
                if (buffer.Length >= remainingSize)
                {
                    var read = file.Read(buffer, 0, (int)remainingSize);
                    memoryStream.Write(buffer, 0, read);
                    remainingSize -= read;
                    continue;
                }
                else
                {
                    var read = file.Read(buffer, 0, buffer.Length);
                    memoryStream.Write(buffer, 0, read);
                    remainingSize -= read;
                    continue;
                }
            }

            // Rewound so the caller reads the entry from its first byte.
            memoryStream.Position = 0;

            return memoryStream;

        }
    }
}
