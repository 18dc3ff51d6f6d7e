/*
 * Forwards every sound request to handlers in the package delegate's PlayerDelegate and plays no
 * audio itself. Each method builds a fresh args object and calls the matching handler, or does
 * nothing when that handler is unset. The track methods share _soundTrack, which only Play sets.
 * Play and Stop pass the caller's fade time, while Pause and Resume always pass 0.
 */
using System;
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models {
    /// <summary>
    /// Each field left null turns the matching SoundPlayer call into a no-op, so a host sets only
    /// the handlers it supports.
    /// </summary>
    public class SoundPlayerDelegate {
        /// <summary>
        /// SoundPlayer itself raises neither Pause nor Resume. Pausing and resuming the track go
        /// through PauseSoundTrack and ResumeSoundTrack.
        /// </summary>
        public EventHandler Pause;
        public EventHandler Resume;
        public EventHandler<SoundArgs> PlaySound;
        public EventHandler<SoundArgs> StopSound;
        public EventHandler<SoundEffectArgs> PlaySoundEffect;
        public EventHandler<SoundEffectArgs> StopSoundEffect;
        public EventHandler<SoundTrackArgs> PlaySoundTrack;
        public EventHandler<SoundTrackArgs> PauseSoundTrack;
        public EventHandler<SoundTrackArgs> ResumeSoundTrack;
        public EventHandler<SoundTrackArgs> StopSoundTrack;
    }

    public class SoundPlayer {

        /// <summary>
        /// Held so that every call reaches the package's current delegate rather than one captured
        /// at construction.
        /// </summary>
        private readonly DataPackage _package;
        
        /// <summary>
        /// The last track passed to Play, which Pause, Resume and Stop act on. It is null until
        /// Play is first called.
        /// </summary>
        private ResourceSoundTrack _soundTrack;

        public SoundPlayer(DataPackage package) {
            _package = package;
        }

        /// <summary>
        /// Read from the package on every call, so a newly set package delegate takes effect at
        /// once.
        /// </summary>
        public SoundPlayerDelegate Delegate {
            get { return _package.Delegate.PlayerDelegate; }
        }

        [Browsable(true)]
        public void PlaySound(SoundComponent soundEffect, bool looped) {
            if (Delegate.PlaySound != null) {
                Delegate.PlaySound(this, new SoundArgs(soundEffect, looped));
            }
        }

        [Browsable(true)]
        public void StopSound(SoundComponent soundEffect) {
            if (Delegate.StopSound != null) {
                // The looped flag is fixed at false here. Only PlaySound passes the caller's
                // value.
                Delegate.StopSound(this, new SoundArgs(soundEffect, false));
            }
        }

        [Browsable(true)]
        public void PlayEffect(ResourceSoundEffect soundEffect, bool looped) {
            if (Delegate.PlaySoundEffect != null) {
                Delegate.PlaySoundEffect(this, new SoundEffectArgs(soundEffect, looped));
            }
        }

        [Browsable(true)]
        public void StopEffect(ResourceSoundEffect soundEffect) {
            if (Delegate.StopSoundEffect != null) {
                Delegate.StopSoundEffect(this, new SoundEffectArgs(soundEffect, false));
            }
        }

        [Browsable(true)]
        public void Play(ResourceSoundTrack soundTrack, float fadeTime) {
            // Stored before the handler runs, so later Pause, Resume and Stop target this track
            // even if no handler is set.
            _soundTrack = soundTrack;
            if (Delegate.PlaySoundTrack != null) {
                Delegate.PlaySoundTrack(this, new SoundTrackArgs(_soundTrack, fadeTime));
            }
        }

        [Browsable(true)]
        public void Pause() {
            if (Delegate.PauseSoundTrack != null) {
                // If Play has never been called, the handler receives a null Track.
                Delegate.PauseSoundTrack(this, new SoundTrackArgs(_soundTrack, 0));
            }
        }

        [Browsable(true)]
        public void Resume() {
            if (Delegate.ResumeSoundTrack != null) {
                Delegate.ResumeSoundTrack(this, new SoundTrackArgs(_soundTrack, 0));
            }
        }

        [Browsable(true)]
        public void Stop(float fadeTime) {
            if (Delegate.StopSoundTrack != null) {
                // _soundTrack is not cleared, so Pause or Resume after Stop still name the stopped
                // track.
                Delegate.StopSoundTrack(this, new SoundTrackArgs(_soundTrack, fadeTime));
            }
        }

    }

    /// <summary>
    /// Each call creates its own instance, so a handler that changes these public fields affects no
    /// other handler call.
    /// </summary>
    public class SoundArgs : EventArgs {
        public SoundComponent Sound;

        public bool Looped;

        public SoundArgs(SoundComponent sound, bool looped) {
            Looped = looped;
            Sound = sound;
        }
    }

    /// <summary>
    /// Carries a sound effect resource, where SoundArgs carries a sound component.
    /// </summary>
    public class SoundEffectArgs : EventArgs {
        public ResourceSoundEffect Effect;

        public bool Looped;

        public SoundEffectArgs(ResourceSoundEffect effect, bool looped) {
            Looped = looped;
            Effect = effect;
        }
    }

    public class SoundTrackArgs : EventArgs {
        public ResourceSoundTrack Track;

        public float FadeTime;

        /// <summary>
        /// Unlike the other args constructors, this one takes the resource first and a fade time
        /// rather than a looped flag.
        /// </summary>
        public SoundTrackArgs(ResourceSoundTrack track, float fadeTime) {
            Track = track;
            FadeTime = fadeTime;
        }

    }
}
