using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Editors
{
	/// <summary>
	/// Property-grid converter for an animation interpolator; nothing at run time calls it.
	/// </summary>
	public class ConverterInterpolator : TypeConverter
	{
	}
}
