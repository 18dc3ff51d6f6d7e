// Stand-in for the Spine runtime's skeleton JSON reader, which no registry serves. It reads
// bones, slots, skins of region attachments (resolved against the atlas) and animations of bone
// rotate/translate/scale and slot color/attachment timelines, with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Spine
{
	public class SkeletonJson
	{
		private readonly Atlas _atlas;

		public SkeletonJson(Atlas atlas)
		{
			_atlas = atlas;
		}

		public SkeletonData ReadSkeletonData(TextReader reader)
		{
			// No scale factor is applied to lengths, positions or sizes, unlike Spine's
			// SkeletonJson, which multiplies them by its Scale property.
			var data = new SkeletonData();
			using (var document = JsonDocument.Parse(reader.ReadToEnd()))
			{
				var root = document.RootElement;
				foreach (var bone in Array(root, "bones"))
				{
					var parent = Text(bone, "parent", null);
					data.Bones.Add(new BoneData
					{
						Name = Text(bone, "name", null),
						Parent = parent == null ? null : data.Bones.First(b => b.Name == parent),
						Length = Number(bone, "length", 0),
						X = Number(bone, "x", 0),
						Y = Number(bone, "y", 0),
						Rotation = Number(bone, "rotation", 0),
						ScaleX = Number(bone, "scaleX", 1),
						ScaleY = Number(bone, "scaleY", 1),
					});
				}

				foreach (var slot in Array(root, "slots"))
				{
					var color = Color(Text(slot, "color", "ffffffff"));
					var boneName = Text(slot, "bone", null);
					data.Slots.Add(new SlotData
					{
						Name = Text(slot, "name", null),
						BoneData = data.Bones.First(b => b.Name == boneName),
						R = color[0],
						G = color[1],
						B = color[2],
						A = color[3],
						AttachmentName = Text(slot, "attachment", null),
						AdditiveBlending = slot.TryGetProperty("additive", out var additive) && additive.GetBoolean(),
					});
				}

				foreach (var skin in Object(root, "skins"))
				{
					var result = new Skin(skin.Name);
					foreach (var slot in skin.Value.EnumerateObject())
					{
						var slotIndex = data.Slots.FindIndex(s => s.Name == slot.Name);
						foreach (var attachment in slot.Value.EnumerateObject())
						{
							var region = ReadRegion(attachment.Name, attachment.Value);
							if (region != null)
								result.Attachments[Tuple.Create(slotIndex, attachment.Name)] = region;
						}
					}
					data.Skins.Add(result);
					if (skin.Name == "default")
						data.DefaultSkin = result;
				}

				foreach (var animation in Object(root, "animations"))
					data.Animations.Add(ReadAnimation(animation.Name, animation.Value, data));
			}

			return data;
		}

		/// <summary>
		/// Other attachment types are left out.
		/// </summary>
		private RegionAttachment ReadRegion(string name, JsonElement map)
		{
			if (Text(map, "type", "region") != "region")
				return null;

			var region = _atlas.FindRegion(Text(map, "name", name));
			var attachment = new RegionAttachment(name)
			{
				X = Number(map, "x", 0),
				Y = Number(map, "y", 0),
				Rotation = Number(map, "rotation", 0),
				ScaleX = Number(map, "scaleX", 1),
				ScaleY = Number(map, "scaleY", 1),
				Width = Number(map, "width", 32),
				Height = Number(map, "height", 32),
				RendererObject = region,
			};
			// A region missing from the atlas still gives an attachment, with no UVs or region
			// sizes set, whereas Spine's atlas attachment loader throws.
			if (region != null)
			{
				attachment.SetUVs(region.u, region.v, region.u2, region.v2, region.rotate);
				attachment.RegionOffsetX = region.offsetX;
				attachment.RegionOffsetY = region.offsetY;
				attachment.RegionWidth = region.width;
				attachment.RegionHeight = region.height;
				attachment.RegionOriginalWidth = region.originalWidth;
				attachment.RegionOriginalHeight = region.originalHeight;
				attachment.UpdateOffset();
			}
			return attachment;
		}

		private static Animation ReadAnimation(string name, JsonElement map, SkeletonData data)
		{
			var timelines = new List<Timeline>();
			foreach (var bone in Object(map, "bones"))
			{
				var index = data.Bones.FindIndex(b => b.Name == bone.Name);
				foreach (var timeline in bone.Value.EnumerateObject())
				{
					var keys = timeline.Value.EnumerateArray().ToArray();
					switch (timeline.Name)
					{
						case "rotate":
							timelines.Add(Keys(TimelineKind.Rotate, index, keys, k => new[] { Number(k, "angle", 0) }));
							break;
						case "translate":
							timelines.Add(Keys(TimelineKind.Translate, index, keys, k => new[] { Number(k, "x", 0), Number(k, "y", 0) }));
							break;
						case "scale":
							timelines.Add(Keys(TimelineKind.Scale, index, keys, k => new[] { Number(k, "x", 1), Number(k, "y", 1) }));
							break;
					}
				}
			}

			foreach (var slot in Object(map, "slots"))
			{
				var index = data.Slots.FindIndex(s => s.Name == slot.Name);
				foreach (var timeline in slot.Value.EnumerateObject())
				{
					var keys = timeline.Value.EnumerateArray().ToArray();
					if (timeline.Name == "color")
						timelines.Add(Keys(TimelineKind.Color, index, keys, k => Color(Text(k, "color", "ffffffff"))));
					else if (timeline.Name == "attachment")
					{
						var attachments = Keys(TimelineKind.Attachment, index, keys, k => new float[0]);
						attachments.Names = keys.Select(k => Text(k, "name", null)).ToArray();
						timelines.Add(attachments);
					}
				}
			}

			var duration = timelines.Count == 0 ? 0 : timelines.Max(t => t.Times.Last());
			return new Animation(name, timelines, duration);
		}

		private static Timeline Keys(TimelineKind kind, int index, JsonElement[] keys, Func<JsonElement, float[]> values)
		{
			// Key curves are not read, unlike Spine, which takes stepped and Bézier curves from
			// each key.
			return new Timeline
			{
				Kind = kind,
				Index = index,
				Times = keys.Select(k => Number(k, "time", 0)).ToArray(),
				Values = keys.Select(values).ToArray(),
			};
		}

		private static IEnumerable<JsonElement> Array(JsonElement map, string name)
		{
			return map.TryGetProperty(name, out var value) ? value.EnumerateArray() : Enumerable.Empty<JsonElement>();
		}

		private static IEnumerable<JsonProperty> Object(JsonElement map, string name)
		{
			return map.TryGetProperty(name, out var value) ? value.EnumerateObject() : Enumerable.Empty<JsonProperty>();
		}

		private static string Text(JsonElement map, string name, string otherwise)
		{
			return map.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : otherwise;
		}

		private static float Number(JsonElement map, string name, float otherwise)
		{
			return map.TryGetProperty(name, out var value) ? value.GetSingle() : otherwise;
		}

		/// <summary>
		/// "rrggbbaa" as four channels from 0 to 1.
		/// </summary>
		private static float[] Color(string hex)
		{
			return Enumerable.Range(0, 4).Select(i => int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f).ToArray();
		}
	}
}
