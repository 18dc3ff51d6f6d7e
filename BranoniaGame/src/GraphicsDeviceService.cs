/*
 * Plain IGraphicsDeviceService whose device the host assigns; the reset events start with empty
 * handlers, so raising them never meets a null delegate.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace BranoniaGame
{
    public class GraphicsDeviceService : IGraphicsDeviceService
    {
        public GraphicsDevice GraphicsDevice { get; set; }

        public event EventHandler<EventArgs> DeviceCreated;
        public event EventHandler<EventArgs> DeviceDisposing;
        public event EventHandler<EventArgs> DeviceReset = (s, e) => {};
        public event EventHandler<EventArgs> DeviceResetting = (s, e) => { };
    }
}
