namespace Branonia.Framework.Rendering
{
    /// <summary>
    /// The surface a driver is created for.
    /// </summary>
    public interface INativeWindow
    {
    }
}
