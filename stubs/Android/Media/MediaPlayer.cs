// Part of the Android stand-in: Android's MediaPlayer. The mp3 file is decoded with NLayer and
// played through MonoGame's audio, so the states and the duration are those of the real sound.
using System;
using System.IO;
using Android.Content;
using Microsoft.Xna.Framework.Audio;
using NLayer;

namespace Android.Media
{
	public class MediaPlayer
	{
		private readonly SoundEffect _sound;
		private readonly SoundEffectInstance _instance;
		private bool _prepared = true;

		private MediaPlayer(SoundEffect sound)
		{
			_sound = sound;
			_instance = sound.CreateInstance();
		}

		/// <summary>
		/// A player for the file the uri names, ready to start.
		/// </summary>
		public static MediaPlayer Create(Context context, Net.Uri uri)
		{
			using (var file = new MpegFile(uri.FilePath))
			{
				var pcm = new MemoryStream();
				var buffer = new float[4096];
				int read;
				while ((read = file.ReadSamples(buffer, 0, buffer.Length)) > 0)
				{
					for (var i = 0; i < read; i++)
					{
						var sample = (short)(Math.Clamp(buffer[i], -1f, 1f) * short.MaxValue);
						pcm.WriteByte((byte)sample);
						pcm.WriteByte((byte)(sample >> 8));
					}
				}

				return new MediaPlayer(new SoundEffect(pcm.ToArray(), file.SampleRate, (AudioChannels)file.Channels));
			}
		}

		public bool IsPlaying
		{
			get { return _instance.State == SoundState.Playing; }
		}

		public bool Looping
		{
			get { return _instance.IsLooped; }
			set { _instance.IsLooped = value; }
		}

		/// <summary>
		/// In milliseconds.
		/// </summary>
		public int Duration
		{
			get { return (int)_sound.Duration.TotalMilliseconds; }
		}

		/// <summary>
		/// Starts from the beginning, or goes on where a pause left off.
		/// </summary>
		public void Start()
		{
			if (!_prepared)
				throw new InvalidOperationException("MediaPlayer: start called in the stopped state");

			if (_instance.State == SoundState.Paused)
				_instance.Resume();
			else
				_instance.Play();
		}

		public void Pause()
		{
			_instance.Pause();
		}

		/// <summary>
		/// After a stop the player must be prepared again before it starts.
		/// </summary>
		public void Stop()
		{
			_instance.Stop();
			_prepared = false;
		}

		public void Prepare()
		{
			_prepared = true;
		}

		public void SetVolume(float leftVolume, float rightVolume)
		{
			_instance.Volume = (leftVolume + rightVolume) * 0.5f;
		}

		public void Release()
		{
			_instance.Dispose();
			_sound.Dispose();
		}
	}
}
