using System;
using System.Collections.Concurrent;
using System.Threading;
using Branonia.Framework.Rendering.MG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The engine keeps shared state (the serializer's instance, the log, the sound channel), so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Branonia.Tests
{
	/// <summary>
	/// One real GraphicsDevice for the tests (SDL picks its offscreen driver when there is no
	/// display), made and used on one thread, since a GL context belongs to the thread that made it.
	/// It is registered as the game registers it, for the resource bundles.
	/// </summary>
	internal static class Gpu
	{
		private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

		private static GraphicsDevice _device;

		private static Thread _thread;

		private static void Start()
		{
			var ready = new ManualResetEventSlim();
			_thread = new Thread(() =>
			{
				var game = new Game();
				var manager = new GraphicsDeviceManager(game) { PreferredBackBufferWidth = 64, PreferredBackBufferHeight = 64 };
				((IGraphicsDeviceManager)manager).CreateDevice();
				_device = manager.GraphicsDevice;
				ServiceContainer.Default.AddService<IGraphicsDeviceService>(manager);
				ready.Set();
				foreach (var action in Work.GetConsumingEnumerable())
					action();
			}) { IsBackground = true };
			_thread.Start();
			ready.Wait();
		}

		public static void Run(Action<GraphicsDevice> action)
		{
			lock (Work)
				if (_thread == null)
					Start();
			Exception error = null;
			var done = new ManualResetEventSlim();
			Work.Add(() =>
			{
				try
				{
					action(_device);
				}
				catch (Exception e)
				{
					error = e;
				}
				done.Set();
			});
			done.Wait();
			if (error != null)
				throw new AggregateException(error);
		}

		/// <summary>
		/// Draws into a 64x64 target and reads its pixels back, row by row.
		/// </summary>
		public static Color[] Draw(GraphicsDevice device, Action draw)
		{
			using (var target = new RenderTarget2D(device, 64, 64, false, SurfaceFormat.Color, DepthFormat.Depth24))
			{
				device.SetRenderTarget(target);
				device.Viewport = new Viewport(0, 0, 64, 64);
				draw();
				device.SetRenderTarget(null);
				var pixels = new Color[64 * 64];
				target.GetData(pixels);
				return pixels;
			}
		}

		public static Color At(Color[] pixels, int x, int y)
		{
			return pixels[y * 64 + x];
		}
	}
}
