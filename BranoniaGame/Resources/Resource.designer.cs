// The app's resource ids, as the Android build generates them from Resources/: aapt numbers the
// drawables in name order from 0x7f020000.
namespace BranoniaGame
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 0x7f020000;

            public const int splash = 0x7f020001;
        }
    }
}
