/*
 * Wraps a sound adapter effect: Play, Stop and ReleaseResources act on the wrapped effect itself,
 * while CreateInstance wraps a new adapter instance and records it in the public Instances list.
 */
using System.Collections.Generic;
using Branonia.Framework.SoundAdapter;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Engine.Sound
{
    public class SoundEffect
    {
        #region Fields

        private readonly ISoundEffect _soundEffect;
        public List<SoundEffectInstance> Instances = new List<SoundEffectInstance>();

        #endregion


        #region Constructor

        public SoundEffect(ISoundEffect soundEffect)
        {
            this._soundEffect = soundEffect;
        }

        public SoundEffectInstance CreateInstance()
        {
            SoundEffectInstance res = new SoundEffectInstance(_soundEffect.CreateInstance());
            // Instances only grows here; this class never removes or releases entries, so callers
            // own that cleanup.
            Instances.Add(res);
            return res;
        }

        #endregion


        #region Methods
        public void Play(bool loop)
        {
            _soundEffect.Play(loop);
        }

        public void Stop()
        {
            _soundEffect.Stop();
        }

        public void ReleaseResources()
        {
            _soundEffect.ReleaseRenderResources();
        }
        #endregion
    }
}
