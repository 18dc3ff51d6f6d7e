/*
 * Plays one music track at a time through the package's SoundPlayer, using the MusicComponent of
 * that name in the scene.
 */
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Script;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class Music : ScriptExecutor
    {
        /// <summary>
        /// The Id of the track last started, or null after Stop. It lets Play skip a track that is
        /// already playing.
        /// </summary>
        private string _soundTrack;

        [Browsable(true)]
        public Music(ScriptFacade scriptFacade)
            : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public void Play(string soundTrack, float fadeTime)
        {
            var track = ScriptFacade.FindComponent<MusicComponent>(ScriptFacade.Scene, soundTrack);

            if (track.SoundTrack == null)
            {
                return;
            }
            // Calling Play again with the same track does not restart it or apply a new fade. A
            // component with no SoundTrack is ignored silently.
            if (_soundTrack == track.SoundTrack.Id)
            {
                return;
            }
            _soundTrack = track.SoundTrack.Id;
            ScriptFacade.Package.SoundPlayer.Play(track.SoundTrack, fadeTime);
        }

        [Browsable(true)]
        public void Stop(float fadeTime)
        {
            _soundTrack = null;
            ScriptFacade.Package.SoundPlayer.Stop(fadeTime);
        }
    }
}
