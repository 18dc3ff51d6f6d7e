namespace Branonia.Framework.SoundAdapter
{
    /// <summary>
    /// A music track. Tracks share one music channel: playing one stops the one that played
    /// before, and the track repeats until it is stopped.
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
