/*
 * Drop-down converter for a Skeleton property that names one of its animations. The offered values
 * are the names of the skeleton's SkeletonAnimation components, and a typed string is accepted as
 * is whenever the edited instance is a Skeleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Components.Animations;

namespace Branonia.Framework.Objects.Models.Editors
{
	public class ConverterSkeletonAnimation : TypeConverter
	{
		public override bool GetStandardValuesSupported (ITypeDescriptorContext context)
		{
			return true;
		}
		
		public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
		{
			var skeleton = context.Instance as Skeleton;
			if(skeleton != null)
			{
				// The collection initializer adds an empty string after the animation names, so a
				// skeleton with animations "walk" and "run" offers "walk", "run", "".
				return new StandardValuesCollection(
					new List<string>(skeleton.Components
					.Where(c => c is SkeletonAnimation)
					.Select(c => c.Name)
					.ToArray())
				{
					"",
				});
			}
			
			// Any instance that is not a Skeleton gets an empty list.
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
		/// Returns the string unchanged without checking that a component with that name exists; a
		/// non-string value, or an instance that is not a Skeleton, gives null.
		/// </summary>
		public override object ConvertFrom (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			var input = value as string;
			if (input != null)
			{
				var skeleton = context.Instance as Skeleton;
				if (skeleton == null)
				{
					return null;
				}
				return input;
			}
			return null;
		}
	}
}
