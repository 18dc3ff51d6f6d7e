/*
 * Receives edit notifications as paired calls (Change/Changed, Add/Added, Remove/Removed) plus one
 * for transform changes, each passing a DataPackage and an untyped value.
 */
using Branonia.Framework.Objects.Models;

namespace Branonia.Framework.Objects.Models
{
	public interface IObjectsEditingDelegate
	{
		void RiseChange(DataPackage package,object value);
		
		void RiseChanged(DataPackage package,object value);
		
		void RiseAdd(DataPackage package,object value);
		
		void RiseAdded(DataPackage package,object value);
		
		void RiseRemove(DataPackage package,object value);
		
		void RiseRemoved(DataPackage package,object value);
		
		void RiseTransformChanged(DataPackage package,object value);
	}
}
