/*
 * Delegate taking an instance and a value, with a void return.
 */
namespace Branonia.Framework.Objects.Models.Editors
{
    public delegate void EditValueAsync(object instance, object value);
}
