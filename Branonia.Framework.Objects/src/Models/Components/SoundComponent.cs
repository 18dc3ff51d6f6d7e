/*
 * Plays a sound effect for a visual object and reports progress through a ScriptCommandState
 * returned to the caller. Play asks the package's sound player to start the sound, registers the
 * component for scene updates and resets elapsed time. Update clears IsExecuting and unregisters
 * the component once a non-looped instance outlives the effect's duration, or once there is no
 * instance or it has stopped. Stop ends playback immediately.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Engine.Sound;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.Components
{
    public class SoundComponent : ObjectComponent<VisualObject>
    {
        private ResourceSoundEffect _soundEffect;

        [Browsable(true)]
        [PropertyEditorDisplayName("SoundEffect")]
        [PropertyEditorDescription("SoundEffect description")]
        [PropertyEditorCategory("Resources")]
        public ResourceSoundEffect SoundEffect
        {
            get { return _soundEffect; }
            set { _soundEffect = value; }
        }

        private SoundEffectInstance _soundEffectInstance;

        public SoundComponent()
        {
        }

        public SoundComponent(string name) : base(name)
        {
        }

        /// <summary>
        /// A single state object is shared by every Play call, so a new Play marks an earlier
        /// returned state as executing again.
        /// </summary>
        private readonly ScriptCommandState _playState = new ScriptCommandState();

        public ScriptCommandState Play(bool looped)
        {
            _playState.IsExecuting = true;
            Package.SoundPlayer.PlaySound(this, looped);
            ActualScene.AddUpdateObject(this);
            _actualTime = 0f;
            return _playState;
        }

        private float _actualTime;

        public override void Update(float time)
        {
            // A non-looped instance is stopped by elapsed time. Time is added after the check, so
            // with Duration 1.0 and steps of 0.4, elapsed time reads 0, 0.4, 0.8 and 1.2, and the
            // sound stops on the fourth update.
            if (_soundEffectInstance != null && !_soundEffectInstance.IsLooped)
            {
                if (_actualTime > SoundEffect.Duration)
                {
                    _soundEffectInstance.Stop();
                    _playState.IsExecuting = false;
                    ActualScene.RemoveUpdateObject(this);
                }
            }
            else if (_soundEffectInstance == null || _soundEffectInstance.IsStopped)
            {
                _playState.IsExecuting = false;
                ActualScene.RemoveUpdateObject(this);
            }
            _actualTime += time;
        }

        public void SetSoundEffectInstance(object instance)
        {
            // Any object that is not a SoundEffectInstance is stored as null, which makes the next
            // Update end playback.
            _soundEffectInstance = instance as SoundEffectInstance;
        }

        public object GetSoundEffectInstance()
        {
            return _soundEffectInstance;
        }

        public override IEnumerable<Resource> GetResources()
        {
            Resource.Renew(ref _soundEffect, Package);
            return new Resource[]{SoundEffect};
        }

        public void Stop(float fading)
        {
            Package.SoundPlayer.StopSound(this);
            // Clears the state and unregisters at once instead of waiting for Update.
            _playState.IsExecuting = false;
            ActualScene.RemoveUpdateObject(this);
        }

        

        public override System.Type[] GetSupportedClasses()
        {
            return new[] { typeof(VisualObject) };
        }
    }
}
