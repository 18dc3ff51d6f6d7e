using Branonia.Framework.Mathematics;
namespace Branonia.Framework.Objects.Models.Abstracts
{
	/// <summary>
	/// Settings for applying an animation frame to an object.
	/// </summary>
	public class AnimationContainer
	{
		public bool IsAbsolute;
		// без учета ухода за границу эранима;
		// с учетом ухода за границу анимации.
		public bool ChangeColor;
		public ObjectTransform Origin;
									   // в это трасформации вставлены независиммые значения
		public ObjectTransform Offset;
		public Color Color; // setup change color (add or multiply)
		public bool RiseEvents; // setup rise eventsa


	}
}
