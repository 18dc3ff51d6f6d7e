/*
 * Adds a splash scene kind to BasicScene with Start and Finish events and no event bus. A
 * GameScene refers to one through its Splash property, and BasicScene.InvokeScripts steps this
 * scene's scripts only while it is the Splash of the package's current game scene.
 */
using System.ComponentModel;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Resources;

namespace Branonia.Framework.Objects.Models.Scenes
{
	/// <summary>
	/// Splash scene with render queue 2, the highest of the three scene kinds.
	/// </summary>
	public class SplashScene : BasicScene
	{
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Start")]
		[PropertyEditorDescription("Start description")]
		[Browsable(true)]
		public Event Start { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Finish")]
		[PropertyEditorDescription("Finish description")]
		[Browsable(true)]
		public Event Finish { get; set; }

		public SplashScene()
		{
			RenderQueue = 2;
		}

		public SplashScene(DataPackage ownerPackage, string name)
			: base(ownerPackage, name)
		{
			RenderQueue = 2;
		}
	}
}
