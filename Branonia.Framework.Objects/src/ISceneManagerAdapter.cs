/*
 * Lets an object hold a settable reference to a SceneManager.
 */
namespace Branonia.Framework.Objects
{
	public interface ISceneManagerAdapter
	{
		SceneManager SceneManager { get; set; }
	}
}
