// Part of the Android stand-in: views, which only keep their state; the game draws in its own
// MonoGame window, which stands as the game's view.
using System.Collections.Generic;
using Android.Content;
using Microsoft.Xna.Framework;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public class View
	{
		public View(Context context)
		{
		}

		public ViewStates Visibility { get; set; }

		public Android.Graphics.Color BackgroundColor { get; private set; }

		public void SetBackgroundColor(Android.Graphics.Color color)
		{
			BackgroundColor = color;
		}

		/// <summary>
		/// The game's window as the view it draws in, over the touch screen (see TouchScreen.cs).
		/// </summary>
		public static implicit operator View(Microsoft.Xna.Framework.GameWindow window)
		{
			var game = Game.Running;
			game.Components.Add(new TouchScreen(game));
			return new View(null);
		}
	}

	public class ViewGroup : View
	{
		public readonly List<View> Children = new List<View>();

		public ViewGroup(Context context)
			: base(context)
		{
		}

		public void AddView(View child)
		{
			Children.Add(child);
		}
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context)
			: base(context)
		{
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context)
			: base(context)
		{
		}

		public int ImageResource { get; private set; }

		public ScaleType Scale { get; private set; }

		public void SetImageResource(int resourceId)
		{
			ImageResource = resourceId;
		}

		public void SetScaleType(ScaleType scaleType)
		{
			Scale = scaleType;
		}

		public class ScaleType
		{
			public static readonly ScaleType FitCenter = new ScaleType();
		}
	}
}
