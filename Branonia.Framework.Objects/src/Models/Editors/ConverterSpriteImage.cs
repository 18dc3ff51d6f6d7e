/*
 * Drop-down converter for a VisualObject property that names one of its sprite-modifying
 * components. Offered values are the names of components implementing ISpriteModifier, and a typed
 * string is passed through unchanged when the edited instance is a VisualObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Components.Animations;
using Branonia.Framework.Objects.Models.Abstracts;

namespace Branonia.Framework.Objects.Models.Editors
{
	public class ConverterSpriteImage : TypeConverter
	{
		public override bool GetStandardValuesSupported (ITypeDescriptorContext context)
		{
			return true;
		}
		
		public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
		{
			var visual = context.Instance as VisualObject;
			if(visual != null)
			{
				// Unlike the skeleton animation converter, no empty entry is appended, so the list
				// holds only component names.
				return new StandardValuesCollection(
					visual.Components
						.Where(c => c is ISpriteModifier)
					    .Select(c => c.Name).ToArray());
			}
			
			// Any instance that is not a VisualObject gets an empty list.
			return new StandardValuesCollection((ICollection) new object[0]);
		}
		
		public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom (context, sourceType);
		}
		
		/// <summary>
		/// The name is not checked against the component list; non-string input or a non-visual
		/// instance yields null.
		/// </summary>
		public override object ConvertFrom (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			var input = value as string;
			if (input != null)
			{
				var visual = context.Instance as VisualObject;
				if (visual == null)
				{
					return null;
				}
				return input;
			}
			return null;
		}
	}
}
