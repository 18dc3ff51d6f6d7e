/*
 * Loads and renders every visual object in the current scene, yielding once per layer object so
 * the script machine can spread the work across steps.
 */
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects
{
	public class RenderObjectCommand : ScriptCommand
	{

		public SceneManager SceneManager;

		public RenderObjectCommand(SceneManager sceneManager)
			: base()
		{
			SceneManager = sceneManager;
		}

		public int RenderObject(VisualObject objectModel)
		{
			SceneManager.ObjectLoad(objectModel);
			SceneManager.Render(objectModel);

			// ToArray snapshots the children before the loop; each child subtree is loaded and
			// rendered depth-first within its parent's single step.
			foreach (var child in objectModel.Childs.ToArray())
			{
				RenderObject(child);
			}
			return 0;
		}

		public IEnumerable RenderLayer(Layer layer)
		{
			// Nested layers are rendered before this layer's own objects.
			foreach (var child in layer.Layers.ToArray())
			{
				foreach (var subChild in RenderLayer(child))
				{
					yield return subChild;
				}
			}

			foreach (var obj in layer.Objects.ToArray())
			{
				yield return RenderObject(obj);
			}
		}

		public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
		{
			// With no scene loaded, the command ends without yielding.
			if (SceneManager.Scene != null)
			{
				foreach (Layer layer in SceneManager.Scene.Layers)
				{
					foreach (var child in RenderLayer(layer))
					{
						yield return child;
					}
				}
			}
		}
	}
}
