/*
 * Wraps one playback instance made at construction and forwards every call to it; Play always
 * passes loop true, so the track repeats until it is stopped or paused.
 */
namespace Branonia.Framework.SoundAdapter.Android
{
    /// <summary>
    /// A music file on an instance of its own.
    /// </summary>
    public class AndroidSoundTrack : ISoundTrack
    {
        private readonly AndroidSoundEffectInstance _instance;

        public AndroidSoundTrack(string path)
        {
            _instance = new AndroidSoundEffectInstance(path);
        }

        public void Play()
        {
            _instance.Play(true);
        }

        public void Pause()
        {
            _instance.Pause();
        }

        public void Resume()
        {
            _instance.Resume();
        }

        public void Stop()
        {
            _instance.Stop();
        }

        public void SetVolume(float volume)
        {
            _instance.SetVolume(volume);
        }
    }
}
