/*
 * Skeleton animation resource; the named constructor also stores the name in FilesName, while the
 * default one leaves it null.
 */
namespace Branonia.Framework.Objects.Models.Resources
{
    public class ResourceSkeletonAnimation : ResourceCompound
    {
        public ResourceSkeletonAnimation()
        {
                
        }

        public ResourceSkeletonAnimation(string name) : base(name)
        {
            FilesName = name;
        }

        public string FilesName;
    }
}
