/*
 * Declares Apply on a Skeleton at a float time, Start and Finish, a read-only Duration, and three
 * settable flags.
 */
namespace Branonia.Framework.Objects.Models.Entities {
	public interface ISkeletonAnimationAdapter {
		void Apply(float time, Skeleton model);
		void Start();
		void Finish();
		float Duration { get; }
		bool Reverse { get; set; }
		bool Circled { get; set; }
		bool BackToStartPose { get; set; }
	}
}
