/*
 * Declares a settable contract holding a sprite image name as a string, a ResourceImage, and two
 * sets of four corner Vectors, the second set carrying the Image prefix.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components {
	public interface IResourceImageContainer
	{
		string SpriteImage { get; set; }

        ResourceImage Image { get; set; }

        Vector LeftTop { get; set; }
	    Vector RightTop { get; set; }
        Vector LeftBottom { get; set; }
        Vector RightBottom { get; set; }

        Vector ImageLeftTop { get; set; }
        Vector ImageRightTop { get; set; }
        Vector ImageLeftBottom { get; set; }
        Vector ImageRightBottom { get; set; }
    }
}
