/*
 * Modal property-grid editor for resource references that delegates to a static hook.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Editors
{
	public class EditorResource : UITypeEditor
	{
		public static EditResourceValue Edit;
		
		public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (Edit != null)
			{
				// The hook also gets the property's declared type, so one hook can serve every
				// resource type; its result becomes the new value.
				return Edit (context.Instance, context.PropertyDescriptor.PropertyType, value);
			}

			// Without a hook the value is left unchanged.
			return value;
		}
	}
}
