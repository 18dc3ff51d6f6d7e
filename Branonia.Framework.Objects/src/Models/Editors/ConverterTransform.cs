using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Editors
{
	/// <summary>
	/// Property-grid converter for an object transform; nothing at run time calls it.
	/// </summary>
	public class ConverterTransform : TypeConverter
	{
	}
}
