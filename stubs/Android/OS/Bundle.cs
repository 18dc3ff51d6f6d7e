// Part of the Android stand-in: the saved state handed to OnCreate; the stand-in host has none.
namespace Android.OS
{
	public class Bundle
	{
	}
}
