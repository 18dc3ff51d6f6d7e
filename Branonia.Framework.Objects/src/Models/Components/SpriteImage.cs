/*
 * Supplies an image to sprites whose SpriteImage name equals this component's Name. Setting Image
 * reapplies it to Source at once when Source is an image container. Removing or updating a
 * resource clears or reapplies the image when the resource is the image itself or shares its
 * ResourceFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Objects.Models.Components
{
    public class SpriteImage : ObjectComponent<VisualObject>, ISpriteModifier
    {
        private ResourceImage _image;

        [Browsable(true)]
        [PropertyEditorCategory("Resources")]
        [PropertyEditorDisplayName("Image")]
        [PropertyEditorDescription("Image description")]
        public ResourceImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                if (Source is IResourceImageContainer)
                    Modify(Source as IResourceImageContainer);
            }
        }

        public void Modify(IResourceImageContainer item)
        {
            if (item == null) return;
            // Sprites that name a different image are left untouched, and no change is raised for
            // them.
            if (item.SpriteImage == Name)
            {
                item.Image = _image;
                Source.RiseChanged();
            }
        }

        public override IEnumerable<Resource> GetResources()
        {
            Resource.Renew(ref _image, Package);
            return new Resource[]{Image};
        }

        public override Type[] GetSupportedClasses()
        {
            return new[] {typeof (SpriteItem)};
        }

        public override void OnRemoveResource(Resource resource)
        {
            if (resource == Image)
            {
                Image = null;
            }
            else if (Image != null)
            {
                // Removing a different resource that shares the image's file also clears the
                // image.
                if (Image.ResourceFile == resource.ResourceFile)
                    Image = null;
            }
        }

        public override void OnUpdateResource(Resource resource)
        {
            if (resource == Image)
            {
                // Reassigning through the setter pushes the updated resource to Source.
                Image = resource as ResourceImage;
            }
            else if (Image != null && Image.ResourceFile == resource.ResourceFile)
            {
                // When only the shared file changed, the current image is reapplied without being
                // replaced.
                if (Source is IResourceImageContainer)
                    Modify(Source as IResourceImageContainer);
            }
        }

        public string GetName()
        {
            return Name;
        }
    }
}
