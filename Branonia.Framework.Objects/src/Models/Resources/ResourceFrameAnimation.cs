/*
 * Frame animation whose length and current frame are both derived from the Diration value of each
 * frame.
 */
namespace Branonia.Framework.Objects.Models.Resources
{
    public class ResourceFrameAnimation : ResourceCompound
    {
        public ResourceFrameAnimation()
        {
                
        }

        public ResourceFrameAnimation(string name) : base(name)
        {
        }

        public FrameAnimationFrameResource[] Frames;
        private float _length;

        /// <summary>
        /// Sums the durations once and caches a positive total; later changes to Frames are not
        /// seen after that.
        /// </summary>
        public float GetLength()
        {
            if (_length > 0) return _length;
            var s = 0f;
            for (var index = 0; index < Frames.Length; index++)
            {
                s += Frames[index].Diration;
            }
            _length = s;
            return _length;
        }

        /// <summary>
        /// Returns the last frame starting at or before time: durations 0.5, 0.5, 1.0 and time 0.7
        /// give frame 1, as frame 2 starts at 1.0. Later times give the last frame, with no
        /// wrapping; an empty Frames array gives 0.
        /// </summary>
        public int GetFrameForTime(float time)
        {
            var partialOfCycle = 0f;
            var result = 0;
            for (var index = 0; index < Frames.Length; index++)
            {
                if(partialOfCycle>time) break;
                result = index;
                partialOfCycle += Frames[index].Diration;
            }
            return result;
        }
    }

    public class FrameAnimationFrameResource
    {
        public ResourceImage Texture;

        public float OffsetX;
        public float OffsetY;
        public float PositionX;
        public float PositionY;
        public float SizeX;
        public float SizeY;
        public float FrameSizeX;
        public float FrameSizeY;
        public float Diration;
    }
}
