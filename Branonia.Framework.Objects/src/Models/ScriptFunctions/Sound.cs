using System.ComponentModel;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    /// <summary>
    /// Script commands for sound. Each object has a single ActualSoundComponent slot. Play stops
    /// the previous occupant at once with a fade of 0 and puts the new component in the slot. The
    /// two-argument Stop fades out the slot's component and clears the slot. The named Stop fades
    /// out that component but leaves the slot untouched, so the slot can still point at it
    /// afterwards. The resource methods bypass objects and go straight to the package's SoundPlayer
    /// with a resource looked up by path.
    /// </summary>
    public class Sound : ScriptExecutor
    {
        [Browsable(true)]
        public Sound(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public ScriptCommandState Play(string objectName, string soundName, bool loop)
        {
            var o = ScriptFacade.GetObject(objectName);
            var component = ScriptFacade.FindComponent<SoundComponent>(o, soundName);

            if (o.ActualSoundComponent != null)
            {
                o.ActualSoundComponent.Stop(0);
            }

            // Recorded before Play so a later Stop(objectName, fadetime) can find this component.
            o.ActualSoundComponent = component;
            return component.Play(loop);
        }

        [Browsable(true)]
        public void PlaySoundResource(string soundResource)
        {
            var sound = ScriptFacade.FindResourceByPath<ResourceSoundEffect>(soundResource);
            ScriptFacade.Package.SoundPlayer.PlayEffect(sound, false);
        }

        [Browsable(true)]
        public void StopSoundResource(string soundResource)
        {
            var sound = ScriptFacade.FindResourceByPath<ResourceSoundEffect>(soundResource);
            ScriptFacade.Package.SoundPlayer.StopEffect(sound);
        }

        [Browsable(true)]
        public void Stop(string objectName, float fadetime)
        {
            var o = ScriptFacade.GetObject(objectName);

            if (o.ActualSoundComponent != null)
            {
                o.ActualSoundComponent.Stop(fadetime);
                o.ActualSoundComponent = null;
            }
        }

        [Browsable(true)]
        public void Stop(string objectName, string soundName, float fadetime)
        {
            var o = ScriptFacade.GetObject(objectName);
            var component = ScriptFacade.FindComponent<SoundComponent>(o, soundName);

            component.Stop(fadetime);
        }
    }
}
