/*
 * Combines geometry-tree, render and batch roles with an update call that receives the render
 * engine.
 */
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Engine.Graphics;

namespace Branonia.Framework.Objects
{
	public interface IRenderUpdater : IGeometryItem, IRenderItem, IBatchGroup
	{
		void UpdateRender(IRenderEngine renderEngine);
	}
}
