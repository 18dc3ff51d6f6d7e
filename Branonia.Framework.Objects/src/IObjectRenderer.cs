/*
 * Contract for a renderer that draws models of one declared type into a render context.
 */
using System;
using Branonia.Framework.Objects.Models.Abstracts;

namespace Branonia.Framework.Objects
{
	public interface IObjectRenderer
	{
		Type ModelType { get; }
		void Render(RenderContext context, BasicObject model);
		bool UseTransform { get; }
		bool UseFirstZ { get; }
	}
}
