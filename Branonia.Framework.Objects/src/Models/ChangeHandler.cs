/*
 * Event handler signature for change notifications that carry a typed ChangeObjectEventArgs
 * payload.
 */
using Branonia.Framework.Objects.Models;

namespace Branonia.Framework.Objects.Models
{
	public delegate void ChangeHandler<T>(object sender, ChangeObjectEventArgs<T> e);
}
