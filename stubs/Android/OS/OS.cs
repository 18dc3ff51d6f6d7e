// Part of the Android stand-in: the storage paths, the UI thread's handler and the power manager
// of the stand-in device.
using System;
using System.Collections.Generic;

namespace Android.OS
{
	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(Device.Directory("storage")); }
		}
	}

	public class Handler
	{
	}

	[Flags]
	public enum WakeLockFlags
	{
		ScreenBright = 0xa,
	}

	public class PowerManager
	{
		/// <summary>
		/// The wake locks made through this manager.
		/// </summary>
		public readonly List<WakeLock> WakeLocks = new List<WakeLock>();

		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
		{
			WakeLocks.Add(new WakeLock());
			return WakeLocks[WakeLocks.Count - 1];
		}

		/// <summary>
		/// Counted: each Acquire needs its Release, and releasing one not held throws.
		/// </summary>
		public class WakeLock
		{
			private int _count;

			public bool IsHeld
			{
				get { return _count > 0; }
			}

			public void Acquire()
			{
				_count++;
			}

			public void Release()
			{
				if (_count == 0)
					throw new InvalidOperationException("WakeLock under-locked");
				_count--;
			}
		}
	}
}
