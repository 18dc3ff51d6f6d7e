/*
 * Rebuilds the links between objects of a deserialized DataPackage: owner packages, parents,
 * layers and component owners. The scene overload points each scene's Gui and Splash scenes at the
 * package's own instances, found by name. The package overload then walks every object with
 * package.Foreach. In that walk it links layers, children and components, gives each image
 * container a sprite component and registers image resources in the package's resource tree. A
 * second walk then gives each empty control handler a new ScriptMachine. UpdateResourcesLinks does
 * the same linking for the resource tree itself.
 */
using System;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;
using System.Linq;
using Branonia.Framework.Objects.Models.Abstracts;

namespace Branonia.Framework.Objects
{
	public class Updates
	{
		public static void UpdateScenesLinks(GameScene scene, DataPackage package)
		{
			scene.OwnerPackage = package;
			if (scene.Gui != null)
			{
				// Found by name only; if the package has no scene with that name, Gui becomes
				// null.
				scene.Gui = package.GuiScenes.FirstOrDefault(s => s.Name == scene.Gui.Name);
			}
			if (scene.Splash != null)
			{
				scene.Splash = package.SplashScenes.FirstOrDefault(s => s.Name == scene.Splash.Name);
			}
			// Each layer in the scene gets a back link to the scene.
			scene.Foreach(o =>
			{
				var layer = o as Layer;
				if (layer != null)
					layer.Scene = scene;
			});
			scene.GetResources();
		}

		public static void UpdateScenesLinks(DataPackage package)
		{
			// GUI and splash scenes only get their owner package and resources; the Gui, Splash
			// and layer linking below is done for game scenes only.
			foreach (var guiScene in package.GuiScenes)
			{
				guiScene.OwnerPackage = package;
				guiScene.GetResources();
			}
			foreach (var splashScene in package.SplashScenes)
			{
				splashScene.OwnerPackage = package;
				splashScene.GetResources();
			}
			foreach (var scene in package.Scenes)
			{
				UpdateScenesLinks(scene, package);
			}

			package.Foreach(o =>
			{
				// Sublayers and objects of a layer get back links to it.
				var layer = o as Layer;
				if (layer != null)
				{
					foreach (var l in layer.Layers)
						l.Parent = layer;
					foreach (var obj in layer.Objects)
						obj.Layer = layer;
				}

				var baseObject = o as VisualObject;
				if (baseObject != null)
				{
					// Children of a visual object get back links to it as their parent.
					foreach (var obj in baseObject.Childs)
						obj.Parent = baseObject;
				}

				var basicSceneObject = o as BasicSceneObject;
				if (basicSceneObject != null)
				{
					// Components of a scene object get back links to it as their owner.
					foreach (var component in basicSceneObject.Components)
						component.Object = basicSceneObject;
					var imageContainer = o as IResourceImageContainer;
					if (imageContainer != null)
					{
						// The loop does not stop at a match, so a later matching component
						// replaces an earlier one.
						ISpriteModifier sprite = null;
						foreach (var component in basicSceneObject.Components)
						{
							var spriteImage = component as ISpriteModifier;
							if (spriteImage != null)
							{
								// A component whose name equals SpriteImage is taken as is. A
								// component with the same Image is adopted, and SpriteImage is
								// renamed to it. Example: SpriteImage "a" and a component "b"
								// holding the same image gives SpriteImage "b".
								if (spriteImage.GetName() == imageContainer.SpriteImage)
								{
									sprite = spriteImage;
								} else if (spriteImage.Image == imageContainer.Image)
								{
									if (imageContainer.SpriteImage != spriteImage.GetName())
									{
										imageContainer.SpriteImage = spriteImage.GetName();
										sprite = spriteImage;
									}
								}
								// Runs for every sprite component, matched or not, so that each
								// one's image is registered.
								var imgRes = spriteImage.Image;
								if (imgRes != null)
								{
									// An image counts as registered when the package already finds
									// a resource at its full path.
									var exists = basicSceneObject.Package.FindResourceByPath<ResourceImage>(imgRes.FullPath);
									if (exists == null)
									{
										// An image that lives inside a parent resource is
										// registered by adding that parent resource, not the image
										// on its own.
										var parent = imgRes.Parent;
										if (parent != null)
										{
											var composite =
												basicSceneObject.Package.FindResourceByPath<ResourceCompound>(parent.FullPath);
											if (composite == null)
											{
												// A top-level parent goes into a folder named after
												// the object's actual scene. That folder is created
												// at the package's resource root when it does not
												// exist.
												if (parent.Parent == null)
												{
													var folder =
														basicSceneObject.Package.FindResourceByPath<ResourceFolder>(
															basicSceneObject.ActualScene.Name);
													if (folder == null)
													{
														folder = new ResourceFolder(basicSceneObject.ActualScene.Name);
														basicSceneObject.Package.Resources.AddResource(folder);
													}
													folder.AddResource(parent);
												}
												else
												{
													// A nested parent is added only when its own parent
													// folder is found by path.
													var folder =
														basicSceneObject.Package.FindResourceByPath<ResourceFolder>(parent.Parent.FullPath);
													if (folder != null)
														folder.Resources.Add(parent);
												}
											}
										}
										else
										{
											// An image with no parent goes straight into the
											// folder named after the scene, which is created if
											// needed.
											var folder = basicSceneObject.Package.FindResourceByPath<ResourceFolder>(basicSceneObject.ActualScene.Name);
											if (folder == null)
											{
												folder = new ResourceFolder(basicSceneObject.ActualScene.Name);
												basicSceneObject.Package.Resources.AddResource(folder);
											}
											folder.AddResource(imgRes);
										}
									}
								}
							}
						}
						// When no component matched, a new SpriteImage named after SpriteImage and
						// holding the container's image is added.
						if (sprite == null && imageContainer.Image != null)
						{
							var image = new SpriteImage();
							image.Name = imageContainer.SpriteImage;
							image.Image = imageContainer.Image;
							basicSceneObject.Components.Add(image);
						}
					}
				}
			});

			package.Foreach(o =>
				{
					// This second walk starts only after the first has finished. It sees every
					// VisualControl in the package.
					var control = o as VisualControl;
					if (control == null)
						return;
					// Each empty handler gets its own new ScriptMachine, so no control handler is
					// left empty after this pass.
					if (control.Up.IsEmpty)
						control.Up.Script = new ScriptMachine();
					if (control.Down.IsEmpty)
						control.Down.Script = new ScriptMachine();
					if (control.Hover.IsEmpty)
						control.Hover.Script = new ScriptMachine();
					if (control.EndHover.IsEmpty)
						control.EndHover.Script = new ScriptMachine();
					if (control.Move.IsEmpty)
						control.Move.Script = new ScriptMachine();
					if (control.EndMove.IsEmpty)
						control.EndMove.Script = new ScriptMachine();

					foreach (var comp in control.Components)
						comp.Object = control;

				}
			);
		}

		public static void UpdateResourcesLinks(DataPackage package)
		{
			package.Foreach(o =>
				{
					// Sub-resources of a compound get back links to it.
					var composite = o as ResourceCompound;
					if (composite != null)
					{
						foreach (var res in composite.SubResources)
							res.Parent = composite;
					}

					var folder = o as ResourceFolder;
					if (folder != null)
					{
						// ToArray copies the list, so resources can be removed while looping. A
						// resource already parented to a compound is dropped from the folder;
						// every other resource gets the folder as its parent.
						foreach (var res in folder.Resources.ToArray())
						{
							if (res.Parent is ResourceCompound)
								folder.Resources.Remove(res);
							else
								res.Parent = folder;
						}
					}
				});
		}
	}
}
