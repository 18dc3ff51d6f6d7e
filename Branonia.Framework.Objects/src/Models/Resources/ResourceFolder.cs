/*
 * Folder node of the resource tree, holding its children in one list. Adding or removing a child
 * sets or clears that child's Parent. The recursive methods walk the tree depth-first, visiting a
 * folder before its children: AddResources flattens the tree and resets Parent links,
 * FindResourceByFileName returns the first match, and Foreach applies an action to every node. The
 * typed properties filter the list by resource kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Editors;

namespace Branonia.Framework.Objects.Models.Resources
{
    [TypeConverter(typeof (ConverterResource))]
    [Editor(typeof(EditorResource), typeof(UITypeEditor))]
    public class ResourceFolder : ResourceContainer
    {
        public ResourceFolder()
        {    
        }

        public ResourceFolder(string name) : base(name)
        {
        }

        /// <summary>
        /// Appends this folder, then each child's subtree, so a folder A holding B and a folder C
        /// with D yields A, B, C, D.
        /// </summary>
        public override void AddResources(List<Resource> resources)
        {
            resources.Add(this);
            foreach (var res in Resources)
            {
                res.Parent = this;
                res.AddResources(resources);
            }
        }

        public List<Resource> Resources = new List<Resource>();

        public override Resource FindResourceByFileName(string id)
        {
            var resource = base.FindResourceByFileName(id);
            if (resource != null) return resource;

            // Children are searched in list order, and the first hit ends the search.
            foreach (var subResource in Resources)
            {
                resource = subResource.FindResourceByFileName(id);
                if (resource != null) return resource;
            }
            return null;
        }

        /// <summary>
        /// Each getter builds a new array, so changing it does not affect Resources.
        /// </summary>
        public ResourceFolder[] Folders
        {
            get { return Resources.OfType<ResourceFolder>().ToArray(); }
        }

        public ResourceImage[] Images
        {
            get { return Resources.OfType<ResourceImage>().ToArray(); }
        }

        public ResourceFrameAnimation[] FrameAnimations
        {
            get { return Resources.OfType<ResourceFrameAnimation>().ToArray(); }
        }

        public ResourceSoundEffect[] SoundEffects
        {
            get { return Resources.OfType<ResourceSoundEffect>().ToArray(); }
        }

        public ResourceSoundTrack[] SoundTracks
        {
            get { return Resources.OfType<ResourceSoundTrack>().ToArray(); }
        }

        public void AddResource(Resource resource)
        {
            resource.Parent = this;
            Resources.Add(resource);
        }

        /// <summary>
        /// Parent is cleared even when the resource was not in this folder.
        /// </summary>
        public override void RemoveResource(Resource resource)
        {
            resource.Parent = null;
            Resources.Remove(resource);
        }

        public override void Foreach(Action<BasicObject> action)
        {
            action(this);
            foreach (var resource in Resources)
            {
                resource.Foreach(action);
            }
        }
    }
}
