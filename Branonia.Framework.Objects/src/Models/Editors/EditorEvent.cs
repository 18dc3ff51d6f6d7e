/*
 * Modal property-grid editor for events that hands the work to static hooks assigned by the host
 * application.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Objects.Models.Entities;

namespace Branonia.Framework.Objects.Models.Editors
{
	public class EditorEvent : UITypeEditor
	{
		public static EditValueAsync EditAsync;
		public static EditValue Edit;

		public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The async hook wins over the synchronous one. It gets a new Event when the property
			// was null, and that same instance is returned at once.
			if (EditAsync != null)
			{
				if(value == null)
				{
					value = new Events.Event();
				}
				
				EditAsync (context.Instance, value);
				return value;
			}
			else if (Edit != null)
			{
				// The synchronous hook's return value becomes the property's new value.
				return Edit (context.Instance, value);
			}

			return value;
		}
	}
}
