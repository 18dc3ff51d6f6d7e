/*
 * Plays a sound file through one lazily made instance of its own. Play creates it on first use and
 * reuses it, and Stop and ReleaseRenderResources touch it only if it exists. After a release, the
 * next Play makes a fresh instance.
 */
namespace Branonia.Framework.SoundAdapter.Android
{
    /// <summary>
    /// A sound file. Play and Stop work on one instance of its own; CreateInstance gives
    /// independent ones.
    /// </summary>
    public class AndroidSoundEffect : ISoundEffect
    {
        private readonly string _path;

        private AndroidSoundEffectInstance _instance;

        public AndroidSoundEffect(string path)
        {
            _path = path;
        }

        public ISoundEffectInstance CreateInstance()
        {
            // Instances made here are not tracked, so Stop and ReleaseRenderResources leave them
            // alone.
            return new AndroidSoundEffectInstance(_path);
        }

        public void Play(bool loop)
        {
            if (_instance == null)
                _instance = new AndroidSoundEffectInstance(_path);
            _instance.Play(loop);
        }

        public void Stop()
        {
            if (_instance != null)
                _instance.Stop();
        }

        public void ReleaseRenderResources()
        {
            if (_instance != null)
                _instance.ReleaseRenderResources();
            _instance = null;
        }
    }
}
