/*
 * Plays a frame-by-frame animation on a sprite using a frame-animation resource. On each
 * interpolation step the resource turns the current time into FrameIndex. Modify then copies that
 * frame's texture, corner geometry and texture coordinates onto the sprite. Setting
 * FrameAnimationResource resets FrameIndex to 0 and reapplies the frame at once. Removing or
 * updating the resource goes through that same setter. Image, GetFrameResource and Modify all read
 * FrameIndex, so the index must be set before ApplyFrame runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    public class FrameAnimation : BasicAnimationModel<SpriteItem, FrameAnimationFrame>, ISpriteModifier
    {
        private ResourceFrameAnimation _frameAnimationResource;

        [Browsable(true)]
        [PropertyEditorDisplayName("FrameAnimationResource")]
        [PropertyEditorDescription("FrameAnimationResource description")]
        [PropertyEditorCategory("Resources")]
        public ResourceFrameAnimation FrameAnimationResource
        {
            get { return _frameAnimationResource; }
            set
            {
                _frameAnimationResource = value;
                FrameIndex = 0;
                Modify(AnimatedObject);
            }
        }


        public override IEnumerable<Resource> GetResources()
        {
            // With no Source there is no package to renew against, so the current resource is
            // returned as it is, possibly null, together with the base resources.
            if (Source == null) return new List<Resource>(base.GetResources()) { FrameAnimationResource };
            // Renew receives the field by reference, so it can replace the stored resource before
            // it is added to the list.
            Resource.Renew(ref _frameAnimationResource, Source.Package);
            return new List<Resource>(base.GetResources()) { FrameAnimationResource };
        }

        public override Type[] GetSupportedClasses()
        {
            return new[] {typeof (SpriteItem)};
        }

        
        public override void OnRemoveResource(Resource resource)
        {
            // Going through the setter also resets FrameIndex to 0; Modify then returns early
            // because Image is null.
            if (resource == FrameAnimationResource) FrameAnimationResource = null;
        }

        public override void OnUpdateResource(Resource resource)
        {
            // Reassigning through the setter resets FrameIndex to 0 and redraws the first frame; a
            // resource that is not a ResourceFrameAnimation leaves the property null.
            if (resource == FrameAnimationResource)
                FrameAnimationResource = resource as ResourceFrameAnimation;
        }


        [Browsable(false)]
        public override float OverrideDuration
        {
            // Without a resource the animation reports zero length; otherwise its length comes
            // entirely from the resource.
            get { return FrameAnimationResource == null ? 0f : FrameAnimationResource.GetLength(); }
        }

        [Browsable(true)]
        [PropertyEditorDisplayName("FrameIndex")]
        [PropertyEditorDescription("FrameIndex description")]
        [PropertyEditorCategory("Resources")]
        public int FrameIndex
        {
            get;
            set;
        }


        /// <summary>
        /// Builds the sprite rectangle with its top edge at y and the bottom edge sy lower in
        /// negative y. For example, (10, 20, 4, 3) gives LeftBottom (10, 17) and RightBottom (14,
        /// 17).
        /// </summary>
        private void ApplySize(float x, float y, float sx, float sy)
        {
            AnimatedObject.LeftTop = new Vector(x, y);
            AnimatedObject.RightTop = new Vector(x + sx, y);

            AnimatedObject.LeftBottom = new Vector(x, y - sy);
            AnimatedObject.RightBottom = new Vector(x + sx, y - sy);
        }

        /// <summary>
        /// Texture coordinates grow downward in positive y, the opposite of ApplySize. For example,
        /// (0, 0, 0.25, 0.5) puts the bottom corners at y = 0.5.
        /// </summary>
        private void ApplyTexture(float x, float y, float sx, float sy)
        {
            AnimatedObject.ImageLeftTop = new Vector(x, y);
            AnimatedObject.ImageRightTop = new Vector(x + sx, y);

            AnimatedObject.ImageLeftBottom = new Vector(x, y + sy);
            AnimatedObject.ImageRightBottom = new Vector(x + sx, y + sy);
        }

        public void ApplyFrame()
        {
            if (FrameAnimationResource == null) return;
            Modify(AnimatedObject);
        }

        public override void OnSelectFrame(FrameAnimationFrame newSelection)
        {
        }

        public override void OnInterpolateFrame(float time, FrameAnimationFrame from, FrameAnimationFrame to,
                                                float fromK, float toK)
        {
            if (FrameAnimationResource != null)
            {
                // The resource alone maps time to a frame; the from/to frames and weights are not
                // used here.
                FrameIndex = FrameAnimationResource.GetFrameForTime(time);
                ApplyFrame();
                // Raising the changed notification after the frame is applied lets observers see
                // the new texture and geometry.
                AnimatedObject.RiseChanged();
            }
        }


        public string GetName()
        {
            return Name;
        }

        private FrameAnimationFrameResource GetFrameResource()
        {
            if (FrameAnimationResource == null) return null;
            // An index past the end of the frame list yields null, so Image is null and Modify
            // leaves the sprite unchanged.
            if (FrameIndex >= FrameAnimationResource.Frames.Length) return null;
            return FrameAnimationResource.Frames[FrameIndex];
        }

        [Browsable(false)]
        public ResourceImage Image
        {
            get
            {
                var frame = GetFrameResource();
                return frame == null ? null : frame.Texture;
            }
        }

        public void Modify(IResourceImageContainer item)
        {
            if (item == null) return;
            // A null Image covers three cases: no resource, an out-of-range index, or a frame with
            // no texture. After this check, frame is therefore non-null.
            if (Image == null) return;
            FrameAnimationFrameResource frame = GetFrameResource();
            item.Image = Image;
            ApplySize(frame.OffsetX, frame.OffsetY,
                       frame.FrameSizeX, frame.FrameSizeY);
            ApplyTexture(frame.PositionX, frame.PositionY,
                          frame.SizeX, frame.SizeY);
        }
    }
}
