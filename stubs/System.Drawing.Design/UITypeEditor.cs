// Stand-in for the Windows Forms design-time editor types, which .NET on Linux lacks: what the Objects part's
// Editor* classes override and name in their [Editor] attributes. No property grid runs here.
using System.ComponentModel;

namespace System.Drawing.Design
{
	public enum UITypeEditorEditStyle
	{
		None,
		Modal,
		DropDown,
	}

	public class UITypeEditor
	{
		public virtual UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}

		public virtual object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return value;
		}
	}
}
