// Stand-in for the Spine runtime's animations, which no registry serves: keyframed bone
// rotation, translation and scale and slot colour and attachment, interpolated linearly.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Event
	{
	}

	internal enum TimelineKind
	{
		Rotate,
		Translate,
		Scale,
		Color,
		Attachment,
	}

	/// <summary>
	/// Keys of one bone or slot property. Values hold the numbers of each key (an angle; x and
	/// y; r, g, b and a); Names the attachment of each key.
	/// </summary>
	internal class Timeline
	{
		public TimelineKind Kind;
		public int Index;
		public float[] Times;
		public float[][] Values;
		public string[] Names;

		/// <summary>
		/// Before the first key nothing changes; after the last the last key holds. A weight
		/// below 1 moves the pose that far toward the keyed value.
		/// </summary>
		public void Apply(Skeleton skeleton, float time, float alpha, bool setAttachments)
		{
			if (time < Times[0])
				return;

			var frame = 0;
			while (frame + 1 < Times.Length && Times[frame + 1] <= time)
				frame++;

			if (Kind == TimelineKind.Attachment)
			{
				if (setAttachments)
					skeleton.Slots[Index].Attachment = skeleton.GetAttachment(Index, Names[frame]);
				return;
			}

			var values = (float[])Values[frame].Clone();
			if (frame + 1 < Times.Length)
			{
				var percent = (time - Times[frame]) / (Times[frame + 1] - Times[frame]);
				for (var i = 0; i < values.Length; i++)
				{
					var change = Values[frame + 1][i] - values[i];
					values[i] += (Kind == TimelineKind.Rotate ? Wrap(change) : change) * percent;
				}
			}

			if (Kind == TimelineKind.Color)
			{
				var slot = skeleton.Slots[Index];
				slot.R += (values[0] - slot.R) * alpha;
				slot.G += (values[1] - slot.G) * alpha;
				slot.B += (values[2] - slot.B) * alpha;
				slot.A += (values[3] - slot.A) * alpha;
				return;
			}

			var bone = skeleton.Bones[Index];
			switch (Kind)
			{
				case TimelineKind.Rotate:
					bone.Rotation += Wrap(bone.Data.Rotation + values[0] - bone.Rotation) * alpha;
					break;
				case TimelineKind.Translate:
					bone.X += (bone.Data.X + values[0] - bone.X) * alpha;
					bone.Y += (bone.Data.Y + values[1] - bone.Y) * alpha;
					break;
				case TimelineKind.Scale:
					bone.ScaleX += (bone.Data.ScaleX * values[0] - bone.ScaleX) * alpha;
					bone.ScaleY += (bone.Data.ScaleY * values[1] - bone.ScaleY) * alpha;
					break;
			}
		}

		/// <summary>
		/// The same turn in degrees, the short way round.
		/// </summary>
		private static float Wrap(float degrees)
		{
			degrees %= 360;
			return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
		}
	}

	public class Animation
	{
		public readonly string Name;
		internal readonly List<Timeline> Timelines;
		public readonly float Duration;

		internal Animation(string name, List<Timeline> timelines, float duration)
		{
			Name = name;
			Timelines = timelines;
			Duration = duration;
		}

		/// <summary>
		/// Poses the skeleton at time; looping wraps the time by Duration.
		/// </summary>
		public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events)
		{
			Apply(skeleton, time, loop, 1, true);
		}

		/// <summary>
		/// Moves the pose toward this animation's at time by alpha; attachments stay.
		/// </summary>
		public void Mix(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events, float alpha)
		{
			Apply(skeleton, time, loop, alpha, false);
		}

		private void Apply(Skeleton skeleton, float time, bool loop, float alpha, bool setAttachments)
		{
			if (loop && Duration > 0)
				time %= Duration;
			foreach (var timeline in Timelines)
				timeline.Apply(skeleton, time, alpha, setAttachments);
		}
	}

	/// <summary>
	/// Mix durations between pairs of animations.
	/// </summary>
	public class AnimationStateData
	{
		public readonly SkeletonData SkeletonData;
		private readonly Dictionary<Tuple<string, string>, float> _mixes = new Dictionary<Tuple<string, string>, float>();

		public AnimationStateData(SkeletonData skeletonData)
		{
			SkeletonData = skeletonData;
		}

		public void SetMix(string fromName, string toName, float duration)
		{
			_mixes[Tuple.Create(fromName, toName)] = duration;
		}
	}

	public class AnimationState
	{
		public readonly AnimationStateData Data;

		public AnimationState(AnimationStateData data)
		{
			Data = data;
		}
	}
}
