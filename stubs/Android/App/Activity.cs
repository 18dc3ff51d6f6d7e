// Part of the Android stand-in: an activity, the app's screen on the device. The host calls its
// lifecycle through the Perform methods, as the system does; what the activity asks of the system
// (activities started, the task moved to the back) is kept for the host to read.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}

	public class Activity : Context
	{
		public readonly List<Intent> StartedActivities = new List<Intent>();

		public bool IsTaskInBack { get; private set; }

		public View ContentView { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		public void PerformResume()
		{
			OnResume();
		}

		public void PerformPause()
		{
			OnPause();
		}

		/// <summary>
		/// Raised when the activity sets its content view (Android's onContentChanged), for the
		/// host.
		/// </summary>
		public event Action ContentChanged;

		public void SetContentView(View view)
		{
			ContentView = view;
			if (ContentChanged != null)
				ContentChanged();
		}

		/// <summary>
		/// The host's only thread is the UI thread.
		/// </summary>
		public void RunOnUiThread(Action action)
		{
			action();
		}

		public void StartActivity(Intent intent)
		{
			StartedActivities.Add(intent);
		}

		/// <summary>
		/// On the desktop the task's window is the game's, so moving the task to the back closes
		/// it, as the user would.
		/// </summary>
		public bool MoveTaskToBack(bool nonRoot)
		{
			IsTaskInBack = true;
			Game.Running.Exit();
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}
}
