/*
 * Holds a soundtrack resource for any BasicObject. It reports that resource, renewed against
 * Package, and drops the reference when the resource is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Engine.Sound;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components
{
    public class MusicComponent : ObjectComponent
    {
        private ResourceSoundTrack _trackResource;
        private SoundTrack _track;

        [Browsable(true)]
        [PropertyEditorCategory("Resources")]
        [PropertyEditorDisplayName("SoundTrack")]
        [PropertyEditorDescription("SoundTrack description")]
        public ResourceSoundTrack SoundTrack
        {
            get { return _trackResource; }
            set { _trackResource = value; }
        }

        public override IEnumerable<Resource> GetResources()
        {
            // Renew receives the field by reference and may replace it before the one-element
            // array is built; the array can contain null.
            Resource.Renew(ref _trackResource, Package);
            return new Resource[]{_trackResource};
        }

        public override System.Type[] GetSupportedClasses()
        {
            return new[] {typeof (BasicObject)};
        }

        
        
        
        public override void OnRemoveResource(Resource resource)
        {
            // Only the exact resource instance is cleared; any other resource leaves the track in
            // place.
            if (resource == _trackResource)
                _trackResource = null;
        }
        
        public override void OnUpdateResource(Resource resource)
        {
            
        }
    }
}
