/*
 * Frame type for SkeletonAnimation that adds nothing, since the adapter computes poses from time.
 */
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    public class SkeletonAnimationFrame : BasicAnimationFrame<Skeleton>
    {
        
    }
}
