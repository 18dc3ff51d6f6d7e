/*
 * Delegate taking an instance and a value, and returning an object.
 */
namespace Branonia.Framework.Objects.Models.Editors
{
    public delegate object EditValue(object instance, object value);
}
