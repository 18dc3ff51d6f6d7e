using System;
using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Rendering.MG
{
    /// <summary>
    /// MonoGame primary render device
    /// </summary>
    public class MonoGameRenderDriver : IRenderDriver
    {
        private readonly MonoGameNativeWindow _nativeWindow;
        /// <summary>
        /// Transforms are kept even with no effect set and are pushed to each newly set effect.
        /// </summary>
        private Mathematics.Matrix _projectionTransform = Mathematics.Matrix.Identity;
        private Mathematics.Matrix _modelViewTransform = Mathematics.Matrix.Identity;
        private MonoGameVertexBuffer _vertexBuffer;
        private MonoGameBaseEffect _effect;

        /// <summary>
        /// Creates new instance of MonoGameRenderDriver
        /// </summary>
        /// <param name="nativeWindow"></param>
        public MonoGameRenderDriver(MonoGameNativeWindow nativeWindow)
        {
            _nativeWindow = nativeWindow;
            GraphicsDevice = _nativeWindow.GraphicsDevice;
        }
        /// <summary>
        /// GraphicsDevice
        /// </summary>
        public readonly GraphicsDevice GraphicsDevice;
        /// <summary>
        /// Number of objects rendered by <see cref="Render"/> since last <see cref="Finish"/>
        /// </summary>
        public int RenderCount;

        /// <summary>
        /// projection transformation
        /// </summary>
        public Mathematics.Matrix ProjectionTransform
        {
            get => _projectionTransform;
            set
            {
                _projectionTransform = value;
                if (_effect == null)
                    return;

                // For single-pass effects the pass is re-applied so the new matrix takes effect
                // before the next draw.
                _effect.SetProjectionMatrix(_projectionTransform);
                if (!_effect.MultiPass())
                {
                    // Each re-apply counts as an effect set in the statistics.
                    EffectsSetCount++;
                    _effect.Set(this);
                }
            }
        }
        /// <summary>
        /// Number of effects set since last <see cref="Finish"/>
        /// </summary>
        public int EffectsSetCount;
        /// <summary>
        /// modelView transformation
        /// </summary>
        public Mathematics.Matrix ModelViewTransform
        {
            get => _modelViewTransform;
            set
            {
                _modelViewTransform = value;
                if (_effect == null)
                    return;
                _effect.SetWorldMatrix(_modelViewTransform);
                if (!_effect.MultiPass())
                {
                    EffectsSetCount++;
                    _effect.Set(this);
                }
            }
        }

        /// <summary>
        /// Vertex buffer instance
        /// </summary>
        public IVertexBuffer VertexBuffer
        {
            get => _vertexBuffer;
            set
            {
                // Setting the same buffer again skips rebinding it on the device.
                if (_vertexBuffer == value)
                    return;

                _vertexBuffer = value as MonoGameVertexBuffer;
                if (_vertexBuffer == null)
                    throw new ArgumentException("Argument type must be MonoGameVertexBuffer", nameof(value));


                _vertexBuffer.Set(this);
            }
        }

        /// <summary>
        /// Effect current effect
        /// </summary>
        public IEffect Effect
        {
            get => _effect;
            set
            {
                if (_effect == value)
                    return;

                _effect = value as MonoGameBaseEffect;
                if (_effect == null)
                    throw new ArgumentException("Argument type must be MonoGameEffect", nameof(value));
                // Both current transforms go to the new effect before its pass is applied.
                _effect.SetWorldMatrix(_modelViewTransform);
                _effect.SetProjectionMatrix(_projectionTransform);
                if (!_effect.MultiPass())
                {
                    _effect.Set(this);
                    EffectsSetCount++;
                }
            }
        }
        /// <summary>
        /// Sets effect only if it not already set. Sets transaformations for effect.
        /// </summary>
        /// <param name="effect">Effect instance.</param>
        /// <param name="modelview">modelView transformation matrix</param>
        public void SetEffect(IEffect effect, Mathematics.Matrix modelview)
        {
            if (_effect == effect)
                return;

            // A null or non-MonoGame effect clears the current effect without throwing, so later
            // Render calls do nothing.
            _effect = effect as MonoGameBaseEffect;

            if (_effect == null)
                return;

            // The modelview argument becomes the driver's world matrix, and the driver's projection
            // goes to the effect with it.
            _modelViewTransform = modelview;
            _effect.SetWorldMatrix(_modelViewTransform);
            _effect.SetProjectionMatrix(_projectionTransform);

            if (_effect.MultiPass())
                return;

            _effect.Set(this);
            EffectsSetCount++;
        }

        /// <summary>
        /// Sets viewport size
        /// </summary>
        public void SetViewPort(int width, int height)
        {
            GraphicsDevice.Viewport = new Viewport(0, 0, width, height);
        }

        public void Clear(float depth)
        {
            GraphicsDevice.Clear(ClearOptions.DepthBuffer, Microsoft.Xna.Framework.Color.White, depth, 0);
        }
        public unsafe void ClearInternal(uint color, float depth)
        {
            // Drops the alpha byte, so the target is cleared with zero alpha whatever colour is
            // passed.
            color = color & 0xffffff;
            // Reinterprets the packed uint as an XNA Color, so the byte order must match its
            // packed value.
            GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, *(Microsoft.Xna.Framework.Color*)&color, depth, 0);
        }


        public void SetAdditiveBlend()
        {
            GraphicsDevice.BlendState = BlendState.Additive;
        }

        public void SetAlphaBlend()
        {
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
        }

        /// <summary>
        /// Clears viewport by color and sets depth to <see cref="depth"/> value. Use <see cref="Color"/> class for values.
        /// </summary>
        /// <param name="color">Color.</param>
        /// <param name="depth">Depth.</param>
        public void Clear(uint color, float depth)
        {
            // Finish publishes the counts since the last frame, then they are zeroed for this one.
            Finish();
            RenderCount = 0;
            EffectsSetCount = 0;
            ClearInternal(color, depth);
            // Sets the first eight sampler slots to clamped, linear sampling at the start of
            // every frame. The device's states can't be changed, so a state is assigned.
            for (var n = 0; n < 8; n++)
            {
                GraphicsDevice.SamplerStates[n] = SamplerState.LinearClamp;
            }
            // Depth testing and culling are turned off and alpha blending becomes the default for
            // the frame.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
        }
        /// <summary>
        /// Renders current buffer and effect by <see cref="RenderPrimitiveType"/> from first vertex to <see cref="count"/> vertex(index).
        /// </summary>
        /// <param name="primitiveType">Render primitive type</param>
        /// <param name="count">number of count</param>
        public void Render(RenderPrimitiveType primitiveType, int count)
        {
            if (_effect == null)
                return;

            // Multi-pass effects apply and draw their own passes; single-pass effects were applied
            // when set, so a plain draw is enough.
            if (_effect.MultiPass())
            {
                EffectsSetCount++;
                _effect.Render(this, primitiveType, _vertexBuffer, count);
            }
            else
            {
                // The pass is applied again, so colour or highlight set since the effect was set
                // reach this draw.
                _effect.Set(this);
                // Assumes a vertex buffer is bound; with none, _vertexBuffer is null and this
                // throws.
                switch (primitiveType)
                {
                    case RenderPrimitiveType.TriangleList:
                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            0, 0, _vertexBuffer.VertexesCount, 0, count == 0 ? _vertexBuffer.TrianglesCount : count);
                        break;


                    case RenderPrimitiveType.LineStrip:
                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.LineList,
                            0, 0, _vertexBuffer.VertexesCount, 0, count == 0 ? _vertexBuffer.EdgesCount : count);
                        break;
                }
            }

            RenderCount++;
        }

        /// <summary>
        /// Clears current buffer and effect and execute statistics
        /// </summary>
        public void Finish()
        {

            // Unbinds the device buffers and forgets effect and transforms so the next frame
            // starts from a known state.
            GraphicsDevice.Indices = null;
            GraphicsDevice.SetVertexBuffer(null);
            _vertexBuffer = null;
            _modelViewTransform = Mathematics.Matrix.Identity;
            _projectionTransform = Mathematics.Matrix.Identity;
            _effect = null;

            // Publishes this frame's counts to the global statistics.
            Utilities.Statistics.Instance.Rendering.VertexBuffersRendered = RenderCount;
            Utilities.Statistics.Instance.Rendering.EffectsSetCount = EffectsSetCount;

            // EffectsSetCount is not reset here; only Clear(color, depth) zeroes it.
            RenderCount = 0;
        }


        /// <summary>
        /// Current MonoGame render driver
        /// </summary>
        public static MonoGameRenderDriver CurrentMonoGameDriver;
    }
}
