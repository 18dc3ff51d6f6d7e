/*
 * Gives read and write access to an object's vertices as a Vector array.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Objects.Models.Abstracts
{
	public interface IEditableVertices
	{
		Vector[] GetVertexes();
		void SetVertexes(Vector[] value);
	}
}
