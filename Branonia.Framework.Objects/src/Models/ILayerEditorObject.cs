/*
 * Editor-facing state: a visibility flag, a lock flag, a name and an untyped slot for UI data.
 */
namespace Branonia.Framework.Objects.Models
{
	public interface ILayerEditorObject
	{	
		bool Visible { get; set; }
		
		bool Locked { get; set; }
		
		string Name { get; set; }
		
		object UIUserData { get; set; }
	}
}
