/*
 * Frame type used by FrameAnimation; OnUpdate does nothing, so the resource, not these frames,
 * decides what is shown.
 */
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    public class FrameAnimationFrame : BasicAnimationFrame<SpriteItem>
    {
        public override void OnUpdate(SpriteItem source)
        {
        }
    }
}
