/*
 * Wraps an adapter sound track, forwarding play, pause, resume, stop and volume calls to it.
 */
using Branonia.Framework.SoundAdapter;
using Branonia.Framework.SoundAdapter.MG;

namespace Branonia.Framework.Engine.Sound
{
    public class SoundTrack
    {
        #region Fields

        private readonly ISoundTrack _soundTrack;
        #endregion


        #region Constructor

        public SoundTrack(ISoundTrack soundTrack)
        {
            this._soundTrack = soundTrack;
        }
        #endregion


        #region Methods

        public void Play()
        {
            _soundTrack.Play();
        }

        public void Pause()
        {
            _soundTrack.Pause();
        }

        public void Resume()
        {
            _soundTrack.Resume();
        }

        public void Stop()
        {
            _soundTrack.Stop();
        }

        public void SetVolume(float volume)
        {
            _soundTrack.SetVolume(volume);
        }

        /// <summary>
        /// StopAll is static and calls MonoGameSoundTrack.StopAll directly, so it goes through that
        /// adapter whatever ISoundTrack the instances wrap.
        /// </summary>
        public static void StopAll()
        {
            MonoGameSoundTrack.StopAll();
        }
        #endregion
    }
}
