// Part of the Android stand-in: a request to another part of the system.
namespace Android.Content
{
	public class Intent
	{
	}
}
