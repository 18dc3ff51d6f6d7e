namespace Branonia.Framework.Rendering
{
    /// <summary>
    /// Lines are drawn as a list of separate segments, one index pair each; the other names of
    /// each kind are the same value.
    /// </summary>
    public enum RenderPrimitiveType
    {
        TriangleList,
        LineList,
        LineStrip = LineList,
        Lines = LineList,
    }
}
