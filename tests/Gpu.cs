using System;
using System.Collections.Concurrent;
using System.Threading;
using Branonia.Framework.Rendering.MG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The engine keeps shared state (the serializer's instance, the log, the sound channel), so the
// tests run one at a time, the host's run first (see HostFirst).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Branonia.Tests.HostFirst", "Branonia.Tests")]

namespace Branonia.Tests
{
	/// <summary>
	/// MonoGame's work is done on one thread, which MonoGame takes as its UI thread, and a GL
	/// context belongs to the thread that made it. The tests' real GraphicsDevice (SDL picks its
	/// offscreen driver when there is no display) is the one the host's game left registered, or
	/// else one made there on first use and registered as the game registers its own, for the
	/// resource bundles.
	/// </summary>
	internal static class Gpu
	{
		private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

		private static Thread _thread;

		private static GraphicsDevice _device;

		public static void OnThread(Action action)
		{
			lock (Work)
			{
				if (_thread == null)
				{
					_thread = new Thread(() =>
					{
						foreach (var work in Work.GetConsumingEnumerable())
							work();
					}) { IsBackground = true };
					_thread.Start();
				}
			}

			Exception error = null;
			var done = new ManualResetEventSlim();
			Work.Add(() =>
			{
				try
				{
					action();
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

		public static void Run(Action<GraphicsDevice> action)
		{
			OnThread(() =>
			{
				if (_device == null && ServiceContainer.Default.GetService<IGraphicsDeviceService>() != null)
					_device = ServiceContainer.Default.GetService<IGraphicsDeviceService>().GraphicsDevice;
				if (_device == null)
				{
					var manager = new GraphicsDeviceManager(new Game()) { PreferredBackBufferWidth = 64, PreferredBackBufferHeight = 64 };
					((IGraphicsDeviceManager)manager).CreateDevice();
					_device = manager.GraphicsDevice;
					ServiceContainer.Default.AddService<IGraphicsDeviceService>(manager);
				}
				action(_device);
			});
		}

		/// <summary>
		/// Draws into a width by height target and reads its pixels back, row by row.
		/// </summary>
		public static Color[] Draw(GraphicsDevice device, Action draw, int width = 64, int height = 64)
		{
			using (var target = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24))
			{
				device.SetRenderTarget(target);
				device.Viewport = new Viewport(0, 0, width, height);
				draw();
				device.SetRenderTarget(null);
				var pixels = new Color[width * height];
				target.GetData(pixels);
				return pixels;
			}
		}

		public static Color At(Color[] pixels, int x, int y, int width = 64)
		{
			return pixels[y * width + x];
		}
	}

	/// <summary>
	/// Puts the collection named Host first: the host's game makes MonoGame's device, which the
	/// later tests then share, so that no context is switched under them.
	/// </summary>
	public class HostFirst : ITestCollectionOrderer
	{
		public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
		{
			return System.Linq.Enumerable.OrderBy(testCollections, c => c.DisplayName == "Host" ? 0 : 1);
		}
	}
}
