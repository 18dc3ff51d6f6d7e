/*
 * Plays one sound file on its own Android MediaPlayer and tracks pausing in a flag, because the
 * player's IsPlaying alone cannot tell a paused sound from a stopped one. Play, Stop, Pause and
 * Resume each keep that flag in step with the player.
 */
using Android.Content;
using Android.Media;

namespace Branonia.Framework.SoundAdapter.Android
{
    /// <summary>
    /// One playing copy of a sound file, on its own MediaPlayer. Context must be set before the
    /// first instance is made.
    /// </summary>
    public class AndroidSoundEffectInstance : ISoundEffectInstance
    {
        public static Context Context;

        private readonly MediaPlayer _player;

        private bool _paused;

        public AndroidSoundEffectInstance(string path)
        {
            _player = MediaPlayer.Create(Context, global::Android.Net.Uri.Parse(path));
        }

        public bool IsLooped
        {
            get { return _player.Looping; }
        }

        public bool IsStopped
        {
            // A paused sound counts as not stopped, since IsPlaying is false but _paused is true.
            get { return !_player.IsPlaying && !_paused; }
        }

        public float Duration
        {
            // The player reports milliseconds, so 2500 becomes 2.5 seconds.
            get { return _player.Duration / 1000f; }
        }

        /// <summary>
        /// Plays from the beginning, whatever the player was doing.
        /// </summary>
        public void Play(bool loop)
        {
            // Android needs Prepare after Stop before Start, so stopping first lets each call
            // restart from the beginning, even mid-play.
            _player.Stop();
            _player.Prepare();
            _player.Looping = loop;
            _player.Start();
            _paused = false;
        }

        public void SetVolume(float volume)
        {
            _player.SetVolume(volume, volume);
        }

        public void Stop()
        {
            _player.Stop();
            // Clearing the flag makes a later Resume do nothing.
            _paused = false;
        }

        public void Pause()
        {
            if (!_player.IsPlaying)
                return;

            _player.Pause();
            _paused = true;
        }

        public void Resume()
        {
            if (!_paused)
                return;

            _player.Start();
            _paused = false;
        }

        public void ReleaseRenderResources()
        {
            _player.Release();
        }
    }
}
