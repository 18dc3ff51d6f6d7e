using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Editors
{
	/// <summary>
	/// Property-grid converter for the GUI scene of a game scene; nothing at run time calls it.
	/// </summary>
	public class ConverterGuiScene : TypeConverter
	{
	}
}
