using Microsoft.Xna.Framework.Media;

namespace Branonia.Framework.SoundAdapter.MG
{
    /// <summary>
    /// A song on MonoGame's MediaPlayer, which plays one song at a time; a track that is not the
    /// active song leaves the player alone.
    /// </summary>
    public class MonoGameSoundTrack : ISoundTrack
    {
        private readonly Song _song;

        public MonoGameSoundTrack(Song song)
        {
            _song = song;
        }

        private bool IsActive
        {
            get { return MediaPlayer.Queue.ActiveSong == _song; }
        }

        public void Play()
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(_song);
        }

        public void Pause()
        {
            if (IsActive)
                MediaPlayer.Pause();
        }

        public void Resume()
        {
            if (IsActive)
                MediaPlayer.Resume();
        }

        public void Stop()
        {
            if (IsActive)
                MediaPlayer.Stop();
        }

        public void SetVolume(float volume)
        {
            if (IsActive)
                MediaPlayer.Volume = volume;
        }

        public static void StopAll()
        {
            MediaPlayer.Stop();
        }
    }
}
