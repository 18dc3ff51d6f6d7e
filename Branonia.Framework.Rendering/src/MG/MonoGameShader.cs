/*
 * Shader object with no render resources; releasing them does nothing.
 */
namespace Branonia.Framework.Rendering.MG
{
    internal class MonoGameShader : IShader
    {
        public void ReleaseRenderResources()
        {
        }
    }
}
