/*
 * Loads a Spine skeleton from a resource's atlas and JSON files, exposes each Spine animation as a
 * component on a skeleton model, and on each frame poses the skeleton and turns its region
 * attachments into textured quads. Load must run before Apply, because Apply reads the Skeleton
 * that Load builds and wraps every animation in a SpineSkeletonAnimationAdapter that shares it.
 * The animation adapters blend through LastAnimation on their shared parent: Finish records the
 * animation that just ended, and the next animation's Apply mixes that pose out over a short
 * window. Each animation Apply writes batch items, textures and bounds back onto the model.
 */
using System;
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Rendering;
using Spine;
using Animation = Spine.Animation;
using Skeleton = Spine.Skeleton;

namespace Branonia.Framework.Objects.Adapters
{
    public class SpineSkeletonAdapter : ISkeletonModelAdapter, ISceneManagerAdapter
    {
        public static float MixTime = 0.5f;

        /// <summary>
        /// Skeleton, StateData and State stay null until Load reads a resource, and become null
        /// again after Load(null).
        /// </summary>
        public Skeleton Skeleton;
        public AnimationStateData StateData;
        public AnimationState State;
        private SpineSkeletonAnimationAdapter _lastAnimation;

        public SceneManager SceneManager { get; set; }

        /// <summary>
        /// Shared by all animation adapters of this skeleton; it holds the animation that finished
        /// most recently, so the next one can blend out of its pose.
        /// </summary>
        internal SpineSkeletonAnimationAdapter LastAnimation
        {
            get { return _lastAnimation; }
            set { _lastAnimation = value; }
        }



        /// <summary>
        /// StateData exists only after Load has read a resource; before that, or after Load(null),
        /// this call dereferences null.
        /// </summary>
        public void SetMix(string from, string to, float duration)
        {
            StateData.SetMix(from, to, duration);
        }

        public void Load(ResourceSkeletonAnimation skeletonResource)
        {
            // Cleared first so a later blend never mixes in an animation belonging to a previously
            // loaded skeleton.
            LastAnimation = null;

            if (skeletonResource == null)
            {
                Skeleton = null;
                StateData = null;
                State = null;
                return;
            }


            // Both files share one base path: ResourceFile combined with FilesName plus ".atlas"
            // here and ".json" below. Atlas pages resolve their textures through
            // BranoniaTextureLoader against the resource's sub-resources.
            using (var reader = new StreamReader(SceneManager.Content.OpenStream(Path.Combine(skeletonResource.ResourceFile, skeletonResource.FilesName + ".atlas"))))
            {
                var atlas = new Atlas(reader, "", new BranoniaTextureLoader(skeletonResource));
                var json = new SkeletonJson(atlas);
                using (var fileStream = new StreamReader(SceneManager.Content.OpenStream(Path.Combine(skeletonResource.ResourceFile,skeletonResource.FilesName + ".json"))))
                {
                    var data = json.ReadSkeletonData(fileStream);
                    Skeleton = new Skeleton(data);

                    // The first skin is applied only when the data has one; otherwise the skeleton
                    // keeps its default attachments.
                    if (Skeleton.Data.Skins.Count > 0)
                        Skeleton.SetSkin(Skeleton.Data.Skins[0]);

                    Skeleton.SetSlotsToSetupPose();

                    StateData = new AnimationStateData(Skeleton.Data);
                    State = new AnimationState(StateData);

                    // Computing world transforms here leaves the freshly loaded skeleton posed
                    // before any animation runs.
                    Skeleton.UpdateWorldTransform();
                }
            }
        }

        public void Apply(Models.Entities.Skeleton model)
        {
            // The lists are cleared before the null check, so after Load(null) the model ends up
            // with no animations, sprites or children.
            foreach (SpriteItem sprite in model.Sprites) sprite.RiseRemoved();

            model.Animations.Clear();
            model.Sprites.Clear();
            model.Childs.Clear();
            
            if (Skeleton == null)
                return;

            SkeletonAnimation animation;
            SkeletonAnimation listAnimation;

            foreach (var spineAnimation in Skeleton.Data.Animations)
            {   
                // An existing component with the same name is reused, keeping its settings across
                // reloads; only missing ones are added to Components. Each one still gets a fresh
                // adapter.
                animation = model.FindComponent<SkeletonAnimation>(spineAnimation.Name);
                listAnimation = animation ?? new SkeletonAnimation { Name = spineAnimation.Name, Object = model };

                if (animation == null)
                    model.Components.Add(listAnimation);

                listAnimation.AdapterAnimationName = spineAnimation.Name;
                listAnimation.SetAdapter(new SpineSkeletonAnimationAdapter(this, spineAnimation));
                model.Animations.Add(listAnimation);
            }

            foreach (var slot in Skeleton.Data.Slots)
            {
                // One sprite per slot, named from the model and the slot, e.g. model "Hero" and
                // slot "head" give "Hero_head".
                var item = new SpriteItem(model.Layer, model.Name+"_"+slot.Name);
                model.Sprites.Add(item);
                item.SetParent(model);
                item.Transform = new ObjectTransform();
            }

            // Applying the first animation at time 0 gives the model a pose, batch items and
            // bounds right after Apply.
            if (model.Animations.Count > 0) model.Animations[0].ApplyFrame(0f, true);
        }

    }

    /// <summary>
    /// Matches each atlas page to an image sub-resource by the page file name without extension,
    /// e.g. "hero.png" finds "hero". If none matches, rendererObject is null and the page size
    /// stays unset.
    /// </summary>
    class BranoniaTextureLoader : TextureLoader
    {
        private readonly ResourceSkeletonAnimation _skeletonResource;

        public BranoniaTextureLoader(ResourceSkeletonAnimation skeletonResource)
        {
            _skeletonResource = skeletonResource;
        }

        public void Load(Spine.AtlasPage page, String path)
        {

            var name = Path.GetFileNameWithoutExtension(path);
            ResourceImage image = _skeletonResource.SubResources.FirstOrDefault(i => i.Name == name) as ResourceImage;
            page.rendererObject = image;
            if (image != null)
            {
                page.width = (int)image.SourceWidth;
                page.height = (int)image.SourceHeight;
            }
        }

        public void Unload(object texture)
        {

        }
    }

    /// <summary>
    /// Wraps one Spine animation for a SkeletonAnimation component and poses the skeleton it shares
    /// with its parent adapter.
    /// </summary>
    public class SpineSkeletonAnimationAdapter : ISkeletonAnimationAdapter
    {
        private readonly Animation _animation;
        private readonly SpineSkeletonAdapter _skeletonAdapter;
        private BatchItem[] _batch;
        private ResourceImage[] _textures;

        /// <summary>
        /// LastTime is the time recorded at Finish and is where this animation continues when
        /// blended out. PrevTime is the last time passed to Apply, before clamping.
        /// </summary>
        internal float LastTime;
        internal float PrevTime;

        public bool BackToStartPose { get; set; }

        public SpineSkeletonAnimationAdapter(SpineSkeletonAdapter skeletonAdapter, Animation animation)
        {
            _skeletonAdapter = skeletonAdapter;
            _animation = animation;
        }

        public Skeleton Skeleton
        {
            get { return _skeletonAdapter.Skeleton; }
        }

        public void Start()
        {
        }

        /// <summary>
        /// Registers this animation as the one to blend out of. It is unregistered again when a
        /// non-looping animation stopped exactly at Duration, as judged by MathF.Equal.
        /// </summary>
        public void Finish()
        {
            _skeletonAdapter.LastAnimation = this;

            if (MathF.Equal(PrevTime, Duration) && !Circled) _skeletonAdapter.LastAnimation = null;

            LastTime = PrevTime;
        }

        internal Branonia.Framework.Mathematics.Geometry.Bounds Bounds = new Bounds();
        
        private readonly float[] _vertices = new float[8];

        public void Apply(float time, Objects.Models.Entities.Skeleton model)
        {
            // Stored before clamping, so the blend window below is measured on the unclamped time.
            PrevTime = time;

            if (_skeletonAdapter.Skeleton == null)
                return;

            // For non-looping animations that do not return to the start pose, time is kept
            // strictly inside the timeline, e.g. Duration 2 and time 2.5 give 1.999, and time 0
            // gives 0.001.
            if (!BackToStartPose && !Circled)
            {
                if (time >= Duration - 0.001f) time = Duration - 0.001f;
                if (time <= 0.001f) time = 0.001f;

            }

            // The blend window is 0.125 s, or a quarter of the duration for short animations, e.g.
            // Duration 0.2 gives 0.05.
            var mixTime = (Duration < 0.125f ? Duration * 0.25f : 0.125f);

            if (_skeletonAdapter.LastAnimation != null && PrevTime < mixTime)
            {
                _skeletonAdapter.Skeleton.SetToSetupPose();

                // Rises from 0 to 1 across the window; the previous animation is mixed with weight
                // 1 - timeFactor, e.g. PrevTime 0.0625 and mixTime 0.125 give 0.5.
                float timeFactor = PrevTime / mixTime;

                // The previous animation keeps running from where it finished, forward or backward
                // by the current time, e.g. LastTime 1.0 and time 0.05 give 1.05, or 0.95 when it
                // is reversed.
                float lastTime = _skeletonAdapter.LastAnimation.LastTime +
                                 (_skeletonAdapter.LastAnimation.Reverse ? -time : time);

                // Once a non-looping previous animation would run past its end, the blend is
                // dropped and only this animation is applied.
                if (lastTime > _skeletonAdapter.LastAnimation.Duration && !_skeletonAdapter.LastAnimation.Circled)
                {
                    _skeletonAdapter.LastAnimation = null;
                    _animation.Apply(_skeletonAdapter.Skeleton, 0, time, true, null);
                }
                else
                {
                    _animation.Apply(_skeletonAdapter.Skeleton, 0, time, true, null);
                    _skeletonAdapter.LastAnimation._animation.Mix(_skeletonAdapter.Skeleton, 0, lastTime, true, null,1-timeFactor);
                }
            }
            else
            {
                // Outside the window the link is cleared, so later frames no longer blend.
                _skeletonAdapter.LastAnimation = null;
                _skeletonAdapter.Skeleton.SetToSetupPose();
                _animation.Apply(_skeletonAdapter.Skeleton, 0, time, true, null);
            }

            // The origin is zeroed, so the vertices computed below are relative to the model, and
            // skeletonX and skeletonY read as 0.
            _skeletonAdapter.Skeleton.X = 0;
            _skeletonAdapter.Skeleton.Y = 0;
            _skeletonAdapter.Skeleton.UpdateWorldTransform();

            Skeleton skeleton = Skeleton;
            var drawOrder = Skeleton.DrawOrder;

            var skeletonX = skeleton.X;
            var skeletonY = skeleton.Y;

            // The arrays are reallocated only when the slot count changes; otherwise the BatchItem
            // instances are reused from frame to frame.
            if (_batch == null)
            {
                _batch = new BatchItem[drawOrder.Count];
                _textures = new ResourceImage[drawOrder.Count];
            }
            else if (_batch.Length != drawOrder.Count)
            {
                _batch = new BatchItem[drawOrder.Count];
                _textures = new ResourceImage[drawOrder.Count];
            }

            // Reset each frame, then widened by the four corners of every visible quad.
            Bounds.Clear();


            var skcolorR = skeleton.R;
            var skcolorG = skeleton.G;
            var skcolorB = skeleton.B;
            var skcolorA = skeleton.A;



            for (int i = 0, n = drawOrder.Count; i < n; i++)
            {
            	var slot = drawOrder[i];
            	
            	if (_batch[i] == null)
            	    _batch[i] = new BatchItem();
            
            	var batchItem = _batch[i];
            	
            	
            	
            	// Only region attachments are drawn; a slot with any other attachment or with none
            	// is hidden and gets a null texture.
            	var attachment = slot.Attachment as RegionAttachment;
            	if (attachment != null)
            	{
            	    attachment.ComputeWorldVertices(skeletonX, skeletonY, slot.Bone, _vertices);
            	    attachment.UpdateOffset();
            	
            	    batchItem.AdditiveBlend = slot.Data.AdditiveBlending;
            	
            	    AtlasRegion regionImage = (AtlasRegion)attachment.RendererObject;
                    // The page's rendererObject is the image set by BranoniaTextureLoader, or null
                    // when no sub-resource matched.
                    _textures[i] = (ResourceImage) regionImage.page.rendererObject;

            	
            	    // The color multiplies the skeleton color by the slot color per channel, e.g.
            	    // skeleton alpha 1 and slot alpha 0.5 give 0.5.
            	    var a = skcolorA * slot.A;
            	
            	    Color color = new Color(skcolorR*slot.R, skcolorG*slot.G, skcolorB*slot.B, a);
            
            	
            	    var uvs = attachment.UVs;

            	
                    // The four corners pair the world positions with the UVs at the same indices,
                    // all at z 0. A new vertex array is built for each visible slot on every
                    // frame.
                    batchItem.Vertices = new SpriteBatchedVertex[]{
                        new SpriteBatchedVertex( _vertices[0], _vertices[1], 0, color.Value, uvs[0], uvs[1]),
                        new SpriteBatchedVertex( _vertices[2], _vertices[3], 0, color.Value, uvs[2], uvs[3]),
                        new SpriteBatchedVertex( _vertices[4], _vertices[5], 0, color.Value, uvs[4], uvs[5]),
                        new SpriteBatchedVertex( _vertices[6], _vertices[7], 0, color.Value, uvs[6], uvs[7]),
                    };


            	    Bounds.Test(batchItem.Vertices[0].Position);
                    Bounds.Test(batchItem.Vertices[1].Position);
                    Bounds.Test(batchItem.Vertices[2].Position);
                    Bounds.Test(batchItem.Vertices[3].Position);
            
            	    _batch[i].Visible = true;
            	} else
            	{
            	    _batch[i].Visible = false;
                    _textures[i] = null;
            	}
            }

            // The model receives these same arrays, so every later Apply overwrites what the model
            // holds.
            model.SkeletonBatchItems = _batch;
            model.Textures = _textures;
            model.SetInternalBounds(Bounds);
        }



        public bool Circled { get; set; }
        public float Duration { get { return _animation.Duration; } }
        public bool Reverse { get; set; }
    }
}
