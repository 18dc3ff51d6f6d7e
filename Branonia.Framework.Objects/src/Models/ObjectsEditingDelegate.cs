/*
 * Holds handler slots for edits to objects of type T. Each Rise method casts the value to T and
 * passes it, with a null sender and one slot, to the package's RiseEvent.
 */
namespace Branonia.Framework.Objects.Models
{
	public class ObjectsEditingDelegate<T> : IObjectsEditingDelegate
	{
		/// <summary>
		/// Shared slots raised by both the add and remove paths, so one subscriber can follow
		/// either.
		/// </summary>
		public ChangeHandler<T> AddOrRemove;
		public ChangeHandler<T> AddedOrRemoved;
		
		public ChangeHandler<T> Add;
		public ChangeHandler<T> Remove;
		
		public ChangeHandler<T> Added;
		public ChangeHandler<T> Removed;
		
		public ChangeHandler<T> Change;
		public ChangeHandler<T> Changed;
		
		public ChangeHandler<T> TransformChanged;
		
		/// <summary>
		/// The cast throws when value is not a T.
		/// </summary>
		public void RiseChange (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, Change);
		}
		
		public void RiseChanged (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, Changed);
		}
		
		/// <summary>
		/// The specific Add handler is raised before the shared AddOrRemove handler; RiseRemove and
		/// the past-tense pair keep the same order.
		/// </summary>
		public void RiseAdd (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, Add);
			package.RiseEvent<T>(null, (T) value, AddOrRemove);
		}
		
		public void RiseAdded (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, Added);
			package.RiseEvent<T>(null, (T) value, AddedOrRemoved);
		}
		
		public void RiseRemove (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, Remove);
			package.RiseEvent<T>(null, (T) value, AddOrRemove);
		}
		
		public void RiseRemoved (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, Removed);
			package.RiseEvent<T>(null, (T) value, AddedOrRemoved);
		}
		
		public void RiseTransformChanged (DataPackage package, object value)
		{
			package.RiseEvent<T>(null, (T) value, TransformChanged);
		}
	}
}
