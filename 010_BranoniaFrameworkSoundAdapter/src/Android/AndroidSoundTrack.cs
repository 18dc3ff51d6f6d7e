namespace Branonia.Framework.SoundAdapter.Android
{
    /// <summary>
    /// A music file on an instance of its own. The track that plays is remembered, so the next
    /// one to play stops it.
    /// </summary>
    public class AndroidSoundTrack : ISoundTrack
    {
        private static AndroidSoundTrack _playing;

        private readonly AndroidSoundEffectInstance _instance;

        public AndroidSoundTrack(string path)
        {
            _instance = new AndroidSoundEffectInstance(path);
        }

        public void Play()
        {
            if (_playing != null && _playing != this)
                _playing.Stop();
            _playing = this;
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
