// Part of the Android stand-in: a request to another part of the system.
using System;

namespace Android.Content
{
	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; private set; }

		public Android.Net.Uri Data { get; private set; }
	}

	public abstract class BroadcastReceiver
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute
	{
		public bool Exported { get; set; }
	}
}
