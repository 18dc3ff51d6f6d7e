// Part of the Android stand-in: the activity settings that the app's [Activity] attribute names.
using System;

namespace Android.Content.PM
{
	public enum LaunchMode
	{
		Multiple,
		SingleTop,
	}

	public enum ScreenOrientation
	{
		Unspecified,
		SensorLandscape,
	}

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 0x1,
		Mnc = 0x2,
		Locale = 0x4,
		Touchscreen = 0x8,
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Navigation = 0x40,
		Orientation = 0x80,
		ScreenLayout = 0x100,
		UiMode = 0x200,
		ScreenSize = 0x400,
		SmallestScreenSize = 0x800,
		FontScale = 0x40000000,
	}
}
