/*
 * Property-grid editor that opens modally and hands the edited object and the current value to a
 * host-assigned static callback, returning whatever that callback gives back as the new value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Objects.Models.Entities;

namespace Branonia.Framework.Objects.Models.Editors
{
	/// <summary>
	/// Without an Edit callback the value comes back unchanged.
	/// </summary>
	public class EditorTransform : UITypeEditor
	{
		/// <summary>
		/// Static, so one assigned callback serves every property that uses this editor.
		/// </summary>
		public static EditValue Edit;
		
		public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (Edit != null)
			{
				return Edit (context.Instance, value);
			}

			return value;
		}
	}
}
