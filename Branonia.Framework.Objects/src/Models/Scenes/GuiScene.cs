/*
 * Adds an interface scene kind to BasicScene, with two talk events and an event bus of its own
 * that it marks with itself on each read. A GameScene refers to one through its Gui property, and
 * BasicScene.InvokeScripts steps this scene's scripts only while it is the Gui of the package's
 * current game scene.
 */
using System.ComponentModel;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Resources;


namespace Branonia.Framework.Objects.Models.Scenes
{
	/// <summary>
	/// Interface scene drawn with render queue 1, above a game scene with 0.
	/// </summary>
	public class GuiScene : BasicScene
	{
		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("StartGameTalk")]
		[PropertyEditorDescription("StartGameTalk description")]
		[Browsable(true)]
		public Event StartGameTalk { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("EndGameTalk")]
		[PropertyEditorDescription("EndGameTalk description")]
		[Browsable(true)]
		public Event EndGameTalk { get; set; }

		[PropertyEditorCategory("Scene properties")]
		[PropertyEditorDisplayName("EventBus")]
		[PropertyEditorDescription("EventBus description")]
		[Browsable(true)]
		public EventBus EventBus
		{
			get
			{
				// Sets the owning scene on each read, as in GameScene.
				EventBusData.Scene = this;
				return EventBusData;
			}
		}
		/// <summary>
		/// This field holds the list itself, so reading it directly skips the Scene assignment that
		/// the EventBus getter makes.
		/// </summary>
		public EventBus EventBusData = new EventBus();

		public GuiScene()
		{
			RenderQueue = 1;
		}

		public GuiScene(DataPackage ownerPackage, string name)
			: base(ownerPackage, name)
		{
			RenderQueue = 1;
		}

		
	}
}
