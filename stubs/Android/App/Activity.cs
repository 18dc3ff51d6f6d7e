// Part of the Android stand-in: an activity, the app's screen on the device.
using Android.Content;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}

	public class Activity : Context
	{
	}
}
