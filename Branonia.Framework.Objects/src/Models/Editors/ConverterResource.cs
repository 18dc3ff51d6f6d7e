using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Editors
{
	/// <summary>
	/// Property-grid converter for a resource; nothing at run time calls it.
	/// </summary>
	public class ConverterResource : TypeConverter
	{
	}
}
