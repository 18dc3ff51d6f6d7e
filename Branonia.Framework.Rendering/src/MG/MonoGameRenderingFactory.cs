/*
 * Creates the MonoGame forms of the renderer's objects behind the abstract factory interface. Each
 * method first checks that the window, driver or texture it receives is the MonoGame type and
 * throws ArgumentException otherwise, then builds the object from the driver's GraphicsDevice or
 * from the driver itself.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Rendering.MG.SpriteBatch;

namespace Branonia.Framework.Rendering.MG
{
    internal class MonoGameRenderingFactory : IRenderingFactory
    {
        public IRenderDriver CreateDriver(INativeWindow nativeWindow)
        {
            if (!(nativeWindow is MonoGameNativeWindow window))
                throw new ArgumentException("Argument type must be MonoGameNativeWindow", nameof(nativeWindow));

            // The driver takes its GraphicsDevice from the window at construction.
            return new MonoGameRenderDriver(window);
        }

        public IVertexBuffer CreateVertexBuffer(IRenderDriver renderDriver, RenderVertex[] vertices,
            ushort[] indexes, bool preMul)
        {

            // The data is uploaded in the constructor, which draws its device buffers from the
            // shared pools by vertex and index count.
            if (!(renderDriver is MonoGameRenderDriver driver))
                throw new ArgumentException("Argument type must be MonoGameRenderDriver", nameof(renderDriver));

            return new MonoGameVertexBuffer(driver.GraphicsDevice, vertices, indexes, preMul);
        }

        public IEffect CreateTextureEffect(IRenderDriver renderDriver, ITexture texture)
        {
            // The texture's XScale and YScale are not passed on; only its Texture2D reaches the
            // effect.
            if (!(texture is MonoGameTexture monoGameTexture))
                throw new ArgumentException("Argument type must be MonoGameTexture", nameof(texture));

            if (!(renderDriver is MonoGameRenderDriver driver))
                throw new ArgumentException("Argument type must be MonoGameRenderDriver", nameof(renderDriver));

            // A textured, vertex-coloured BasicEffect, as for the solid effect: the custom shader,
            // which also takes the texture's scale factors, can't be built here.
            return new MonoGameEffect(driver.GraphicsDevice, monoGameTexture.Texture);
        }

        public IEffect CreateSolidEffect(IRenderDriver renderDriver)
        {
            if (!(renderDriver is MonoGameRenderDriver driver))
                throw new ArgumentException("Argument type must be MonoGameRenderDriver", nameof(renderDriver));

            // Each call builds a new vertex-coloured BasicEffect; the solid shader can't be built here.
            return new MonoGameEffect(driver.GraphicsDevice);
        }


        public ISpriteBatchEffect CreateSpriteBatchEffect(IRenderDriver renderDriver)
        {
            if (!(renderDriver is MonoGameRenderDriver driver))
                throw new ArgumentException("Argument type must be MonoGameRenderDriver", nameof(renderDriver));

            // The sprite batch objects receive the whole driver rather than just its device.
            return new MonoGameSpriteBatchEffect(driver);
        }

        public ISpriteBatchVertexBuffer CreateSpriteBatchVertexBuffer(IRenderDriver renderDriver, int count)
        {
            if (!(renderDriver is MonoGameRenderDriver driver))
                throw new ArgumentException("Argument type must be MonoGameRenderDriver", nameof(renderDriver));

            // count is passed through unchanged; its meaning is set by the sprite batch vertex
            // buffer.
            return new MonoGameSpriteBatchVertexBuffer(driver, count);
        }


        public ISpriteBatchIndexBuffer CreateSpriteBatchIndexBuffer(IRenderDriver renderDriver)
        {
            if (!(renderDriver is MonoGameRenderDriver driver))
                throw new ArgumentException("Argument type must be MonoGameRenderDriver", nameof(renderDriver));

            // Takes no size argument, unlike the sprite batch vertex buffer.
            return new MonoGameSpriteBatchIndexBuffer(driver);
        }
        
    }
}
