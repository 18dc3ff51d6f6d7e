/*
 * Modal property-grid editor for HTML text that forwards the value to a static async hook.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Objects.Models.Entities;

namespace Branonia.Framework.Objects.Models.Editors
{
	public class EditorHtml : UITypeEditor
	{
		public static EditValueAsync EditAsync;
		
		public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A null value becomes an empty string before the hook sees it.
			if(value == null)
			{
				value = String.Empty;
			}
			
			if (EditAsync != null)
			{
				EditAsync (context.Instance, value);	
			}
			
			// The result is the passed-in value, or the empty string, whether or not a hook is
			// set.
			return value;
		}
	}
}
