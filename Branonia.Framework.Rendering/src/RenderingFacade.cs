/*
 * Gives the program one shared facade, built on first use of Instance, that carries the MonoGame
 * rendering factory.
 */
using System;
using Branonia.Framework.Rendering.MG;

namespace Branonia.Framework.Rendering
{
    public class RenderingFacade
    {
        private static Lazy<RenderingFacade> _instance = new Lazy<RenderingFacade>(() => new RenderingFacade());

        public static RenderingFacade Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Public and writable, so callers may swap the factory on the shared facade.
        /// </summary>
        public IRenderingFactory Factory;

        private RenderingFacade()
        {
            Factory = new MonoGameRenderingFactory();
        }
    }
}
