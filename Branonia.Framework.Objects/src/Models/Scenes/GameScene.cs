/*
 * A scene that links a Gui scene and a Splash scene and carries an event bus.
 * BasicScene.InvokeScripts runs scripts in those linked scenes only while this game scene is
 * current. Id lookups here search the Gui scene before this scene's own layers.
 */
using System.ComponentModel;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Editors;

namespace Branonia.Framework.Objects.Models.Scenes
{
	public class GameScene : BasicScene
	{
		[PropertyEditorDisplayName("Gui")]
		[PropertyEditorDescription("Gui description")]
		[PropertyEditorCategory("Scene properties")]
		[TypeConverter(typeof(ConverterGuiScene))]
		[Browsable(true)]
		public GuiScene Gui { get; set; }

		[PropertyEditorDisplayName("Splash")]
		[PropertyEditorDescription("Splash description")]
		[PropertyEditorCategory("Scene properties")]
		[TypeConverter(typeof(ConverterSplashScene))]
		[Browsable(true)]
		public SplashScene Splash { get; set; }

		[PropertyEditorDisplayName("EventBus")]
		[PropertyEditorDescription("EventBus description")]
		[PropertyEditorCategory("Scene properties")]
		[Browsable(true)]
		public EventBus EventBus
		{
			get
			{
				// Set on every read, so the bus always points back to this scene even after
				// EventBusData is replaced.
				EventBusData.Scene = this;
				return EventBusData;
			}
		}

		public EventBus EventBusData = new EventBus();

		public GameScene()
		{
			RenderQueue = 0;
		}

		public GameScene(DataPackage ownerPackage, string name)
			: base(ownerPackage, name)
		{
			RenderQueue = 0;
		}

		/// <summary>
		/// An object in the Gui scene shadows a layer object with the same id; the Splash scene is
		/// not searched.
		/// </summary>
		public override VisualObject FindObjectById(string objectName)
		{
			if (Gui != null)
			{
				var result = Gui.FindObjectById(objectName);
				if (result != null)
					return result;
			}

			foreach (Layer currentLayer in Layers)
			{
				VisualObject findResult = currentLayer.FindObjectById(objectName);
				if (findResult != null)
					return findResult;
			}      
			return null;
		}

	}
}
