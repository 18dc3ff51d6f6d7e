/*
 * Exposes an untyped adapter slot that callers can read and replace.
 */
namespace Branonia.Framework.Objects.Models.Abstracts
{
	public interface IAdaptive
	{
		object GetAdapter();
		void SetAdapter(object adapter);
	}
}
