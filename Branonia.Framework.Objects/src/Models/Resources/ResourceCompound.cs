/*
 * Holds a list of sub-resources and resolves file-name lookups by asking the base class first,
 * then each sub-resource in list order.
 */
using System.Collections.Generic;
using Branonia.Framework.Objects.Models.Abstracts;

namespace Branonia.Framework.Objects.Models.Resources
{
    public class ResourceCompound : ResourceContainer
    {
        public ResourceCompound()
        {
                
        }

        public ResourceCompound(string name) : base(name)
        {
        }

        public List<Resource> SubResources = new List<Resource>();

        /// <summary>
        /// Looks at itself first, then searches sub-resources depth-first and returns the first
        /// match in list order.
        /// </summary>
        public override Resource FindResourceByFileName(string id)
        {
            var resource = base.FindResourceByFileName(id);
            if (resource != null) return resource;

            foreach (var subResource in SubResources)
            {
                // Each sub-resource runs its own override, so nested containers are searched
                // depth-first before the next sibling, and when file names repeat the earliest
                // match in list order wins.
                resource = subResource.FindResourceByFileName(id);
                if (resource != null) return resource;
            }
            return null;
        }

        public override void RemoveResource(Resource resource)
        {
           
        }
    }
}
