/*
 * Abstract resource that can hold other resources; subclasses define how a child is detached.
 */
namespace Branonia.Framework.Objects.Models.Resources
{
    public abstract class ResourceContainer : Resource
    {
        public ResourceContainer()
        {    
        }

        public ResourceContainer(string name) : base(name)
        {
        }

        public abstract void RemoveResource(Resource resource);
    }
}
