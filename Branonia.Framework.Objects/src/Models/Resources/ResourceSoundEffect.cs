/*
 * Sound effect resource carrying a Duration value alongside the base resource data.
 */
namespace Branonia.Framework.Objects.Models.Resources
{
    public class ResourceSoundEffect : Resource
    {
        public float Duration;

        public ResourceSoundEffect()
        {
        }

        public ResourceSoundEffect(string name) : base(name)
        {
        }
    }
}
