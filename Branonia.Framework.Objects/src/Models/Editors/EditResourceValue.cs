/*
 * Delegate taking an instance, a Type and a value, and returning an object.
 */
using System;

namespace Branonia.Framework.Objects.Models.Editors
{
    public delegate object EditResourceValue(object instance, Type type, object value);
}
