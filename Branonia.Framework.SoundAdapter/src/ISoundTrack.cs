namespace Branonia.Framework.SoundAdapter
{
    /// <summary>
    /// A music track. It repeats until it is stopped.
    /// </summary>
    public interface ISoundTrack
    {
        void Play();

        void Pause();

        void Resume();

        void Stop();

        void SetVolume(float volume);
    }
}
