/*
 * Thin wrapper over an adapter sound effect instance: each property and method forwards straight
 * to the wrapped instance, giving play with or without looping, pause, resume, stop, volume, state
 * queries and resource release.
 */
using Branonia.Framework.SoundAdapter;

namespace Branonia.Framework.Engine.Sound
{
    public class SoundEffectInstance
    {
        #region Fields

        private readonly ISoundEffectInstance _soundEffectInstance;

        #endregion

        #region Constructor

        public SoundEffectInstance(ISoundEffectInstance soundEffectInstance)
        {
            this._soundEffectInstance = soundEffectInstance;
        }
        #endregion

        #region Properties

        public bool IsLooped
        {
            get { return _soundEffectInstance.IsLooped; }
        }

        public bool IsStopped
        {
            get { return _soundEffectInstance.IsStopped; }
        }

        public float Duration
        {
            get { return _soundEffectInstance.Duration; }
        }

        #endregion


        #region Methods

        /// <summary>
        /// The loop flag is passed on every call, so looping is chosen each time Play runs;
        /// IsLooped reports the wrapped instance's state.
        /// </summary>
        public void Play(bool loop)
        {
            _soundEffectInstance.Play(loop);
        }

        /// <summary>
        /// The volume is passed through unchanged; any range or clamping is left to the adapter.
        /// </summary>
        public void SetVolume(float volume)
        {
            _soundEffectInstance.SetVolume(volume);
        }

        public void Stop()
        {
            _soundEffectInstance.Stop();
        }

        public void ReleaseResources()
        {
            _soundEffectInstance.ReleaseRenderResources();
        }

        public void Pause()
        {
            _soundEffectInstance.Pause();
        }

        public void Resume()
        {
            _soundEffectInstance.Resume();
        }

        #endregion
    }
}
