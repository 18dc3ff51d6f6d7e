/*
 * Hit-tests a screen selection rectangle by turning it into a frustum. CreateBoundsTransform
 * builds a matrix that stretches the rectangle over the whole viewport. PickFromGeometryTree
 * queries the scene's geometry tree and checks batch triangles against that frustum. Pick tests
 * the PickerCanvas objects registered through CreateCanvas, which stay until RemoveCanvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;

namespace Branonia.Framework.Engine.Graphics
{
	public class Picker
	{
		private readonly List<PickerCanvas> _canvases = new List<PickerCanvas>();
		/// <summary>
		/// Reused across picks and cleared at the start of each one.
		/// </summary>
		private readonly RenderList _renderList = new RenderList(1024.0f, 0);

		private GraphicsManager _graphicsManager;

		public Picker(GraphicsManager graphicsManager)
		{
			_graphicsManager = graphicsManager;
		}

		public PickerCanvas CreateCanvas()
		{
			var canvas = new PickerCanvas();
			_canvases.Add(canvas);
			return canvas;
		}

		public void RemoveCanvas(PickerCanvas canvas)
		{
			_canvases.Remove(canvas);
		}

		public Matrix CreateBoundsTransform(CameraBase camera, Bounds selectionRect)
		{
			var size = selectionRect.GetSize();
			// Small selections are widened by 15 on every side; a 10 by 10 rectangle, with a
			// diagonal of about 14.1, becomes 40 by 40.
			if (size.GetLength() < 30.0f)
			{
				selectionRect.Min -= 15.0f;
				selectionRect.Max += 15.0f;
			}

			// Without a camera the frustum uses the identity matrix, after the widening.
			if (camera == null)
			{
				return Matrix.Identity;
			}

			// The scale makes the rectangle fill the viewport, with Y flipped. The translation
			// centres it: on an 800-wide viewport, X 350..450 gives sx = 8 and tx = -(800/800 - 1)
			// * 8 = 0.
			var sx = camera.ViewPortWidth / selectionRect.GetSize().X;
			var sy = -camera.ViewPortHeight / selectionRect.GetSize().Y;
			var tx = -((selectionRect.Min.X + selectionRect.Max.X) / camera.ViewPortWidth - 1.0f) * sx;
			var ty = ((selectionRect.Min.Y + selectionRect.Max.Y) / camera.ViewPortHeight - 1.0f) * sy;

			return camera.Transform * Matrix.CreateScaling(sx, sy) * Matrix.CreateTranslate(tx, ty);
		}

		public IRenderItem[] PickFromGeometryTree(CameraBase camera, Bounds selectionRect)
		{
			_renderList.Clear();

			var frustum = new Frustum(CreateBoundsTransform(camera, selectionRect));
			_graphicsManager.GeometryTree.Query(frustum, _renderList);

			var result = new Stack<IRenderItem>();

			// Render queues 0 to 2 are checked; a missing queue is skipped.
			for (var i = 0; i < 3; i++)
			{
				var queue = _renderList.GetRenderQueue(i);
				if (queue == null)
				{
					continue;
				}
				queue.Foreach(
					group => {
						var includeItem = false;
						var matrix = Matrix.Identity;
						// Only the group's first transform is applied to all of its vertices.
						if (group.Tranfsorms != null)
						{
							matrix = group.Tranfsorms[0];
						}

						for (var j = 0; j < group.BatchItems.Length; j++)
						{
							var batchItem = group.BatchItems[j];
							if (!batchItem.Visible)
							{
								continue;
							}
							var t = new Triangle();

							// Vertices are read as quads of four, split into triangles (0,1,2) and
							// (0,2,3); leftover vertices past a multiple of four are ignored. The
							// first hit ends the search for the group.
							for (var q = 0; q < batchItem.Vertices.Length / 4; q++)
							{
								var x = q * 4;
								t.A = batchItem.Vertices[x].GetPosition() * matrix;
								t.B = batchItem.Vertices[x + 1].GetPosition() * matrix;
								t.C = batchItem.Vertices[x + 2].GetPosition() * matrix;
								if (frustum.Include(t))
								{
									includeItem = true;
									break;
								}
								t.B = batchItem.Vertices[x + 2].GetPosition() * matrix;
								t.C = batchItem.Vertices[x + 3].GetPosition() * matrix;
								if (frustum.Include(t))
								{
									includeItem = true;
									break;
								}
							}
							if (includeItem)
							{
								break;
							}
						}
						if (includeItem)
						{
							result.Push(group);
						}
					});
			}

			// Stack.ToArray returns items in pop order, so the last group found comes first.
			return result.ToArray();
		}

		public PickerCanvas[] Pick(CameraBase camera, Bounds selectionRect)
		{
			var frustum = new Frustum(CreateBoundsTransform(camera, selectionRect));
			// Index is each canvas's position among those in the frustum; the sort below uses it
			// as the argument to Bounds.GetZ.
			var collection = _canvases.Where(pickerCanvas => pickerCanvas.InFrustum(frustum)).ToArray();
			for (var i = 0; i < collection.Length; i++)
			{
				collection[i].Index = i;
			}
			// Canvases with a higher RenderQueue come first; ties are broken by Bounds.GetZ.
			return _canvases.Where(pickerCanvas => pickerCanvas.InFrustum(frustum)).OrderByDescending(c => c.RenderQueue).ThenBy(
				c => c.Bounds.GetZ(c.Index)).ToArray();
		}
	}
}
