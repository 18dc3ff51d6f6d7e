/*
 * Container of VisualObject items that can sit under a parent container, reports lock and
 * visibility state, and supports appending, inserting relative to an item, removal and index
 * lookup.
 */
namespace Branonia.Framework.Objects.Models
{
	public interface IObjectsList
	{
		IObjectsList ParentContainer { get; }
		
		bool IsLocked { get; }
		
		bool IsVisible { get; }
		
		void AddObject(Abstracts.VisualObject value);
		
		void InsertAfter(Abstracts.VisualObject position, Abstracts.VisualObject value);
		
		void InsertBefore(Abstracts.VisualObject position, Abstracts.VisualObject value);
		
		void RemoveObject(Abstracts.VisualObject value);
		
		int IndexOf(Abstracts.VisualObject value);
	}
}
