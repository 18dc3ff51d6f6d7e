namespace Branonia.Framework.SoundAdapter
{
    /// <summary>
    /// A sound that plays on its own or through instances made from it.
    /// </summary>
    public interface ISoundEffect
    {
        ISoundEffectInstance CreateInstance();

        void Play(bool loop);

        /// <summary>
        /// Stops what Play started.
        /// </summary>
        void Stop();

        void ReleaseRenderResources();
    }
}
