namespace Branonia.Framework.Objects.Models.Abstracts
{
	/// <summary>
	/// Marks an object whose outline the editor can edit as a polyline.
	/// </summary>
	public interface IEditablePolyline
	{
	}
}
