/*
 * Type converter that shows an Event in a property grid as a one-line summary; conversion from any
 * source type is refused.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Events;

namespace Branonia.Framework.Objects.Models.Editors
{
	public class ConverterEvent : TypeConverter
	{
		public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Throws if value is not an Event; an event whose command tree has 3 top-level
				// children shows as "3 root commands attached".
				Event evt = (Event)value;
				return String.Format("{0} root commands attached",
					evt.Script.Commands.GetChilds().Length);
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}
	}
}
