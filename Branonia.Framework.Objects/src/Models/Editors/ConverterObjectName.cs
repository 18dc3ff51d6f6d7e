using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Editors
{
	/// <summary>
	/// Property-grid converter for the name of a drag receiver's object; nothing at run time calls it.
	/// </summary>
	public class ConverterObjectName : StringConverter
	{
	}
}
