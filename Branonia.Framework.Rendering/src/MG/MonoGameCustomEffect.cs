/*
 * Builds MonoGame effects from compiled shaders embedded as resources: one constructor loads the
 * solid shader, the other the textured one with texture, scale and colour parameters. The shader
 * bytes are read once per shader, on first use, and shared by every instance; each instance keeps
 * the parameter handles it found so the setters write straight to them. Matrices are passed by
 * reinterpreting the framework's Matrix as MonoGame's.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Branonia.Framework.Rendering.MG
{
    internal class MonoGameCustomEffect : MonoGameBaseEffect 
    {
        private readonly Effect _effect;
        private EffectParameter _highlightLevelParameter;
        private EffectParameter _textureXScale;
        private EffectParameter _textureYScale;
        private EffectParameter _world, _projection;
        private EffectParameter _color;
        public static byte[] LoadShader(string shaderName)
        {
            // The resource name is the fixed prefix, the shader name and the .mgfx suffix, so
            // LoadShader("SolidEffect") looks for the SolidEffect.mgfx resource under that prefix.
            using (var stream = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream("Branonia.Framework.Rendering.MG.Shaders." + shaderName + ".mgfx"))
                return ReadStreamBytes(stream);
        }
        private static byte[] ReadStreamBytes(System.IO.Stream input)
        {
            var buffer = new byte[1048576];
            using (var ms = new System.IO.MemoryStream())
            {
                int read;
                // Copies in chunks of up to 1 MiB until Read returns 0, so a stream of any length
                // is read whole.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Lazy delays loading until the first instance needs this shader and, in its default
        /// thread-safe mode, runs the loader once.
        /// </summary>
        static Lazy<byte[]> _basicEffectMgfx = new Lazy<byte[]>(() => 
        {
            return LoadShader("CustomEffect");
        });
        static Lazy<byte[]> _solidEffectMgfx = new Lazy<byte[]>(() => 
        {
            return LoadShader("SolidEffect");
        });

        

        public MonoGameCustomEffect(GraphicsDevice graphicsDevice)
        {
            // Only HighlightLevel, World and WorldViewProj are looked up here, so the
            // texture-scale and colour handles stay null and the Color setter only stores its
            // value.
            _effect = new Effect(graphicsDevice, _solidEffectMgfx.Value);
            _highlightLevelParameter = _effect.Parameters["HighlightLevel"];
            _world = _effect.Parameters["World"];
            _projection = _effect.Parameters["WorldViewProj"];
        }
        public MonoGameCustomEffect(GraphicsDevice graphicsDevice, Texture texture,
            float textureXScale, float textureYScale)
        {
            _effect = new Effect(graphicsDevice, _basicEffectMgfx.Value);
            _effect.Parameters["Texture"].SetValue(texture);
            _highlightLevelParameter = _effect.Parameters["HighlightLevel"];
            _textureXScale = _effect.Parameters["textureXScale"];
            _textureYScale = _effect.Parameters["textureYScale"];
            _world = _effect.Parameters["World"];
            _projection = _effect.Parameters["WorldViewProj"];
            _textureXScale.SetValue(textureXScale);
            _textureYScale.SetValue(textureYScale);
            _color = _effect.Parameters["Color"];
            // Opaque white: every channel is 1 after premultiplying, so (1, 1, 1, 1) goes to the
            // shader's Color parameter.
            Color = 0xffffffff;
        }
        unsafe protected override Effect GetEffect()
        {
            return _effect;
        }

        unsafe public Matrix CastMatrix(Mathematics.Matrix matrix)
        {
            // Reinterprets the bytes in place, so the two Matrix types must share size and element
            // order.
            return *(Matrix*)&matrix;
        }

        public override void SetWorldMatrix(Mathematics.Matrix matrix)
        {
            _world.SetValue(CastMatrix(matrix));
        }

        public override void SetProjectionMatrix(Mathematics.Matrix matrix)
        {
            _projection.SetValue(CastMatrix(matrix));
        }

        public override bool MultiPass()
        {
            return false;
        }

        private float _highlightLevel;
        public override float HighlightLevel
        {
            get => _highlightLevel;
            set
            {
                _highlightLevel = value;
                if (_highlightLevelParameter != null)
                    _highlightLevelParameter.SetValue(_highlightLevel);
            }
        }

        private uint _colorValue;
        public override uint Color 
        {
            get=> _colorValue;
            set
            {
                _colorValue = value;
                if (_color != null)
                {
                    // Low byte red, then green, blue, high byte alpha, with RGB premultiplied:
                    // 0x80FF0000 gives alpha 128/255 ≈ 0.50, red and green 0, blue 255 × 0.50 /
                    // 255 ≈ 0.50.
                    var alpha = ((value & 0xff000000) >> 24) / 255f;
                    _color.SetValue(
                        new Vector4((value & 0xff) * alpha / 255f,
                                    ((value & 0xff00) >> 8) * alpha / 255f,
                                    ((value & 0xff0000) >> 16) * alpha / 255f, alpha));
                }

            }
        }
    }
}
