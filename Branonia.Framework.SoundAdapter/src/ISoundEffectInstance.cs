namespace Branonia.Framework.SoundAdapter
{
    public interface ISoundEffectInstance
    {
        bool IsLooped { get; }

        /// <summary>
        /// True when neither playing nor paused.
        /// </summary>
        bool IsStopped { get; }

        /// <summary>
        /// In seconds.
        /// </summary>
        float Duration { get; }

        void Play(bool loop);

        /// <summary>
        /// From 0 (silent) to 1 (full).
        /// </summary>
        void SetVolume(float volume);

        void Stop();

        void Pause();

        /// <summary>
        /// Goes on after a Pause; an instance that was not paused is left as it is.
        /// </summary>
        void Resume();

        void ReleaseRenderResources();
    }
}
