/*
 * Declares loading from a ResourceSkeletonAnimation, setting a mix between two names over a
 * duration, and applying to a Skeleton.
 */
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Entities {
	public interface ISkeletonModelAdapter {
		void SetMix(string from, string to, float duration);
		void Load(ResourceSkeletonAnimation skeletonResource);
		void Apply(Skeleton model);
	}
}
