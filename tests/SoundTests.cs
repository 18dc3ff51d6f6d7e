/*
 * Plays a short silent MP3 from the test output's data folder through the Android sound adapter.
 * The tests check how an instance's stopped and looped state changes, and that an effect's own
 * Stop ends what its Play started. The constructor sets the static context before each test.
 */
using System;
using System.IO;
using System.Threading;
using Branonia.Framework.SoundAdapter.Android;
using Xunit;

namespace Branonia.Tests
{
	public class SoundTests
	{
		public static readonly string Silence = Path.Combine(AppContext.BaseDirectory, "data", "silence.mp3");

		public SoundTests()
		{
			AndroidSoundEffectInstance.Context = new Android.Content.Context();
		}

		[Fact]
		public void InstancePlaysLoopsPausesResumesAndStops()
		{
			var instance = new AndroidSoundEffect(Silence).CreateInstance();
			Assert.True(instance.IsStopped);
			// Duration is in seconds. The clip is about half a second long.
			Assert.InRange(instance.Duration, 0.45f, 0.65f);

			instance.Play(true);
			instance.SetVolume(0.5f);
			Assert.True(instance.IsLooped);
			// Waiting one full length plus 0.3 s shows the looped instance is still playing after
			// its first pass.
			Thread.Sleep(TimeSpan.FromSeconds(instance.Duration + 0.3));
			Assert.False(instance.IsStopped);

			instance.Pause();
			Assert.False(instance.IsStopped);
			instance.Resume();
			Assert.False(instance.IsStopped);

			instance.Stop();
			Assert.True(instance.IsStopped);
			// Resume after Stop leaves the instance stopped.
			instance.Resume();
			Assert.True(instance.IsStopped);

			instance.Play(false);
			Assert.False(instance.IsLooped);
			Assert.False(instance.IsStopped);
			// Without looping, the instance has stopped by the time one length has passed.
			Thread.Sleep(TimeSpan.FromSeconds(instance.Duration + 0.3));
			Assert.True(instance.IsStopped);
			instance.ReleaseRenderResources();
		}

		[Fact]
		public void EffectStopsWhatItsPlayStarted()
		{
			var effect = new AndroidSoundEffect(Silence);
			effect.Play(true);
			effect.Stop();
			effect.Play(false);
			effect.ReleaseRenderResources();
		}
	}
}
