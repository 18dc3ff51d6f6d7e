/*
 * Loads textures through whichever ContentBundle was last given to SetContent; GetTexture reads
 * Content directly, so SetContent has to come first.
 */
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Engine.Graphics.RenderEngine
{
	public class RenderEngine : IRenderEngine
	{
		public ContentBundle Content;

		public void SetContent(ContentBundle content)
		{
			Content = content;
		}

		public Texture GetTexture(string contentPath, bool unreleasable)
		{
			return Content.LoadTexture(contentPath, unreleasable);
		}
	}
}
