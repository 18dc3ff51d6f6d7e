/*
 * Renders a prepared batch with a driver, effect, camera, highlight level and transforms, and can
 * release its render resources.
 */
using Branonia.Framework.Rendering;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IBatchRender
    {
        void Render(IRenderDriver driver, ISpriteBatchEffect effect, CameraBase camera, float highlightLevel, Matrix[] transforms);
        void ReleaseRenderResources();
    }
}
