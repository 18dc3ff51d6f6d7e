// Stand-in for the Spine runtime's skeleton, which no registry serves: bones posed through their
// parent chain, slots with colours and attachments, skins.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class BoneData
	{
		public string Name;
		public BoneData Parent;
		public float Length, X, Y, Rotation, ScaleX = 1, ScaleY = 1;
	}

	/// <summary>
	/// A bone's local pose and its world transform: the 2x2 matrix A B / C D and the world
	/// position; a point (x, y) of the bone lands at (A x + B y + WorldX, C x + D y + WorldY).
	/// </summary>
	public class Bone
	{
		public readonly BoneData Data;
		public readonly Bone Parent;
		public float X, Y, Rotation, ScaleX, ScaleY;
		public float A, B, C, D, WorldX, WorldY;

		public Bone(BoneData data, Bone parent)
		{
			Data = data;
			Parent = parent;
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			X = Data.X;
			Y = Data.Y;
			Rotation = Data.Rotation;
			ScaleX = Data.ScaleX;
			ScaleY = Data.ScaleY;
		}

		/// <summary>
		/// A root bone's world position is its own; the skeleton's position is added where
		/// attachments are placed.
		/// </summary>
		internal void UpdateWorldTransform()
		{
			var radians = Rotation * (float)Math.PI / 180;
			var cos = (float)Math.Cos(radians);
			var sin = (float)Math.Sin(radians);
			float la = cos * ScaleX, lb = -sin * ScaleY, lc = sin * ScaleX, ld = cos * ScaleY;
			if (Parent == null)
			{
				A = la;
				B = lb;
				C = lc;
				D = ld;
				WorldX = X;
				WorldY = Y;
				return;
			}

			WorldX = Parent.A * X + Parent.B * Y + Parent.WorldX;
			WorldY = Parent.C * X + Parent.D * Y + Parent.WorldY;
			A = Parent.A * la + Parent.B * lc;
			B = Parent.A * lb + Parent.B * ld;
			C = Parent.C * la + Parent.D * lc;
			D = Parent.C * lb + Parent.D * ld;
		}
	}

	public class SlotData
	{
		public string Name;
		public BoneData BoneData;
		public float R = 1, G = 1, B = 1, A = 1;
		public string AttachmentName;
		public bool AdditiveBlending;
	}

	public class Slot
	{
		public readonly SlotData Data;
		public readonly Bone Bone;
		public float R, G, B, A;
		public Attachment Attachment;

		public Slot(SlotData data, Bone bone)
		{
			Data = data;
			Bone = bone;
		}
	}

	/// <summary>
	/// Attachments by slot index and attachment name.
	/// </summary>
	public class Skin
	{
		public readonly string Name;
		internal readonly Dictionary<Tuple<int, string>, Attachment> Attachments = new Dictionary<Tuple<int, string>, Attachment>();

		public Skin(string name)
		{
			Name = name;
		}

		public Attachment GetAttachment(int slotIndex, string name)
		{
			Attachment attachment;
			return Attachments.TryGetValue(Tuple.Create(slotIndex, name), out attachment) ? attachment : null;
		}
	}

	public class SkeletonData
	{
		public readonly List<BoneData> Bones = new List<BoneData>();
		public readonly List<SlotData> Slots = new List<SlotData>();
		public readonly List<Skin> Skins = new List<Skin>();
		public readonly List<Animation> Animations = new List<Animation>();
		public Skin DefaultSkin;
	}

	public class Skeleton
	{
		public readonly SkeletonData Data;
		public readonly List<Bone> Bones = new List<Bone>();
		public readonly List<Slot> Slots = new List<Slot>();
		public List<Slot> DrawOrder;
		public Skin Skin;
		public float X, Y;
		public float R = 1, G = 1, B = 1, A = 1;

		public Skeleton(SkeletonData data)
		{
			Data = data;
			foreach (var boneData in data.Bones)
				Bones.Add(new Bone(boneData, boneData.Parent == null ? null : Bones[data.Bones.IndexOf(boneData.Parent)]));
			foreach (var slotData in data.Slots)
				Slots.Add(new Slot(slotData, Bones[data.Bones.IndexOf(slotData.BoneData)]));
			SetSlotsToSetupPose();
		}

		public void SetSkin(Skin skin)
		{
			Skin = skin;
			SetSlotsToSetupPose();
		}

		/// <summary>
		/// The skin's attachment, else the default skin's.
		/// </summary>
		public Attachment GetAttachment(int slotIndex, string name)
		{
			if (name == null)
				return null;

			var attachment = Skin != null ? Skin.GetAttachment(slotIndex, name) : null;
			if (attachment == null && Data.DefaultSkin != null)
				attachment = Data.DefaultSkin.GetAttachment(slotIndex, name);
			return attachment;
		}

		public void SetToSetupPose()
		{
			foreach (var bone in Bones)
				bone.SetToSetupPose();
			SetSlotsToSetupPose();
		}

		public void SetSlotsToSetupPose()
		{
			DrawOrder = new List<Slot>(Slots);
			for (var i = 0; i < Slots.Count; i++)
			{
				var slot = Slots[i];
				slot.R = slot.Data.R;
				slot.G = slot.Data.G;
				slot.B = slot.Data.B;
				slot.A = slot.Data.A;
				slot.Attachment = GetAttachment(i, slot.Data.AttachmentName);
			}
		}

		/// <summary>
		/// Parents come before their children in Bones, so one pass poses the chain.
		/// </summary>
		public void UpdateWorldTransform()
		{
			foreach (var bone in Bones)
				bone.UpdateWorldTransform();
		}
	}
}
