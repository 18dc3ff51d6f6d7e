/*
 * Backend factory: it makes a driver from a native window, and every buffer and effect is then
 * made on that driver.
 */
namespace Branonia.Framework.Rendering
{
    public interface IRenderingFactory
    {
        IRenderDriver CreateDriver(INativeWindow nativeWindow);

        /// <summary>
        /// Triangles always passes true for preMul.
        /// </summary>
        IVertexBuffer CreateVertexBuffer(IRenderDriver renderDriver, RenderVertex[] vertices, ushort[] indexes, bool preMul);

        IEffect CreateSolidEffect(IRenderDriver renderDriver);

        IEffect CreateTextureEffect(IRenderDriver renderDriver, ITexture texture);

        ISpriteBatchEffect CreateSpriteBatchEffect(IRenderDriver renderDriver);

        ISpriteBatchVertexBuffer CreateSpriteBatchVertexBuffer(IRenderDriver renderDriver, int count);

        ISpriteBatchIndexBuffer CreateSpriteBatchIndexBuffer(IRenderDriver renderDriver);
    }
}
