/*
 * Image resource that knows its source pixel size and an optional frame within it, and writes quad
 * and texture corners into an IResourceImageContainer. ApplyFrame derives the quad size and
 * texture region from its fields, with fallbacks for unset values. It then hands them to ApplySize
 * for the screen corners and to ApplyTexture for the texture corners.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Editors;

namespace Branonia.Framework.Objects.Models.Resources
{
    [Editor(typeof(EditorResource), typeof(UITypeEditor))]
    [TypeConverter(typeof (ConverterResource))]
    public class ResourceImage : Resource
    {
        public ResourceImage()
        {
            // The file name starts out equal to Id.
            ResourceFile = Id;
        }

        public ResourceImage(string name) : base(name)
        {
            ResourceFile = Id;
        }

        /// <summary>
        /// Source size in pixels, 100 by 100 unless set.
        /// </summary>
        public float SourceWidth = 100;
        public float SourceHeight = 100;

        public float OffsetX;
        public float OffsetY;
        public float PositionX;
        public float PositionY;
        public float SizeX;
        public float SizeY;
        public float FrameSizeX;
        public float FrameSizeY;

        /// <summary>
        /// Corners of the full source image in the order left-top, right-top, left-bottom,
        /// right-bottom, with y decreasing downward.
        /// </summary>
        public Vector[] GetBoundVertexes()
        {
            var sx = SourceWidth;
            var sy = SourceHeight;
            return new[]
            {
                new Vector(0,0),
                new Vector(sx,0),
                new Vector(0,-sy),
                new Vector(sx,-sy)
            };
        }

        public ResourceImage(string name, int width, int height) : base(name)
        {
            SourceWidth = width;
            SourceHeight = height;
        }

        /// <summary>
        /// Screen corners with the top edge at y and the bottom edge at y - sy, so the height
        /// extends downward.
        /// </summary>
        public void ApplySize(IResourceImageContainer container, float x, float y, float sx, float sy)
        {
            container.LeftTop = new Vector(x, y);
            container.RightTop = new Vector(x + sx, y);


            container.LeftBottom = new Vector(x, y - sy);
            container.RightBottom = new Vector(x + sx, y - sy);
        }

        /// <summary>
        /// Texture corners run the other way, with the bottom edge at y + sy.
        /// </summary>
        public void ApplyTexture(IResourceImageContainer container, float x, float y, float sx, float sy)
        {
            container.ImageLeftTop = new Vector(x, y);
            container.ImageRightTop = new Vector(x + sx, y);

            container.ImageLeftBottom = new Vector(x, y + sy);
            container.ImageRightBottom = new Vector(x + sx, y + sy);
        }

        /// <summary>
        /// A frame size within MathF.EqualEpsilon of zero falls back to the source size, and a
        /// texture size near zero falls back to 1. For a 64 by 32 image with no frame set, the quad
        /// is 64 wide and 32 tall at OffsetX, OffsetY, and the texture region starts at PositionX,
        /// PositionY with size 1 by 1.
        /// </summary>
        public void ApplyFrame(IResourceImageContainer container)
        {
            var vx = 0f;
            var vy = 0f;
            var borders = vx/SourceWidth;
            var bordery = vy / SourceHeight;
            var wx = FrameSizeX;
            if(MathF.Equal(wx,0, MathF.EqualEpsilon))wx = SourceWidth;
            var wy = FrameSizeY;
            if (MathF.Equal(wy, 0, MathF.EqualEpsilon))wy = SourceHeight;
            var uvsx = SizeX;
            if (MathF.Equal(uvsx, 0, MathF.EqualEpsilon)) uvsx = 1f;
            var uvsy = SizeY;
            if (MathF.Equal(uvsy, 0, MathF.EqualEpsilon)) uvsy = 1f;
            ApplySize(container, OffsetX, OffsetY, wx, wy);
            ApplyTexture(container, PositionX + borders, PositionY + borders, uvsx - borders * 2,
                uvsy - bordery * 2);
        }
    }
}
