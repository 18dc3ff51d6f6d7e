/*
 * Sound track resource adding nothing beyond the base resource.
 */
namespace Branonia.Framework.Objects.Models.Resources
{
    public class ResourceSoundTrack : Resource
    {
        public ResourceSoundTrack()
        {
        }

        public ResourceSoundTrack(string name) : base(name)
        {
        }
    }
}
