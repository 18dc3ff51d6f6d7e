/*
 * Returns an object for a given string id.
 */
namespace Branonia.Framework.Engine.Serialization
{
    public interface IObjectsSource
    {
        object GetValue(string id);
    }
}
